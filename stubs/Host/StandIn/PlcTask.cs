// Stand-in for the host's API: a task of a task configuration with the POUs it calls (read from
// and written to the project file as <Pou name="..."/>).
using System.Collections;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.TaskConfig;

namespace _3S.CoDeSys.StandIn
{
    public class PlcTask : ProjectObject, ITaskObject
    {
        public string Name
        {
            get { return MetaObject.Name; }
        }

        public KindOfTask KindOf { get; set; }

        public string ExternalEvent { get; set; } = "";

        public string Priority { get; set; } = "1";

        public IList POUs { get; } = new ArrayList();

        public IPou CreatePOU(string stName)
        {
            return new Pou(stName);
        }

        public class Pou : IPou
        {
            public Pou(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }
}
