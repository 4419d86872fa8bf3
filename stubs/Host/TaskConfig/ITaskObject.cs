// Stand-in for the host's API: the task configuration of an application and its tasks.
using System.Collections;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.TaskConfig
{
    public interface ITaskConfigObject : IObject
    {
    }

    public interface IPou
    {
        string Name { get; }
    }

    public interface ITaskObject : IObject
    {
        string Name { get; }

        /// <summary>The POU calls of the task (IPou items).</summary>
        IList POUs { get; }

        IPou CreatePOU(string stName);
    }
}
