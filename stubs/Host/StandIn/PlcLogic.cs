// Stand-in for the host's API: the PLC logic of a device, which holds its applications (read from and written to the project file).
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.PlcLogicObject;

namespace _3S.CoDeSys.StandIn
{
    public class PlcLogic : ProjectObject, IPlcLogicObject
    {
    }
}
