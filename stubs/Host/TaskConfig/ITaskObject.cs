// Stand-in for the host's API: the task configuration of an application and its tasks.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.TaskConfig
{
    public interface ITaskConfigObject : IObject
    {
    }

    public interface ITaskObject : IObject
    {
        string Name { get; }
    }
}
