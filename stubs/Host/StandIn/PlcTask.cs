// Stand-in for the host's API: a task of a task configuration (read from and written to the project file).
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.TaskConfig;

namespace _3S.CoDeSys.StandIn
{
    public class PlcTask : ITaskObject
    {
        public IMetaObject MetaObject { get; set; }

        public string Name
        {
            get { return MetaObject.Name; }
        }
    }
}
