// Stand-in for the host's API: the "PLC logic" node under a device that holds its applications.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.PlcLogicObject
{
    public interface IPlcLogicObject : IObject
    {
    }
}
