// Stand-in for the host's API: the PLC logic of a device, which holds its applications.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.PlcLogicObject
{
    public interface IPlcLogicObject : IObject
    {
    }
}
