// Stand-in for the host's API: the task configuration of an application (read from and written to the project file).
using System.Linq;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.TaskConfig;

namespace _3S.CoDeSys.StandIn
{
    [Core.Components.TypeGuid("{AE1DE277-A207-4a28-9EFB-456C06BD52F3}")]
    public class TaskConfiguration : ProjectObject, ITaskConfigObject
    {
        public ITaskObject[] Tasks
        {
            get
            {
                return MetaObject.SubObjectGuids
                    .Select(g => Services.ObjectManager.GetObjectToRead(MetaObject.ProjectHandle, g).Object)
                    .OfType<ITaskObject>().ToArray();
            }
        }
    }
}
