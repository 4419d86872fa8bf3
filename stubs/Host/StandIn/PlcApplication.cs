// Stand-in for the host's API: an application of a PLC logic (read from and written to the project file).
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.ApplicationObject;

namespace _3S.CoDeSys.StandIn
{
    public class PlcApplication : IApplicationObject
    {
        public IMetaObject MetaObject { get; set; }
    }
}
