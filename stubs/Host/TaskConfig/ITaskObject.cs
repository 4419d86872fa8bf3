// Stand-in for the host's API: the task configuration of an application and its tasks.
using System.Collections;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.TaskConfig
{
    /// <summary>How a task is started: each cycle, as often as it can, or by an external event
    /// (an interrupt; the code names that one kind External, ExternalEvent and Interrupt).</summary>
    public enum KindOfTask
    {
        Cyclic,
        Freewheeling,
        External,
        ExternalEvent = External,
        Interrupt = External
    }

    public interface ITaskConfigObject : IObject
    {
        /// <summary>The tasks of the configuration (its child objects), in order.</summary>
        ITaskObject[] Tasks { get; }
    }

    public interface IPou
    {
        string Name { get; }
    }

    public interface ITaskObject : IObject
    {
        string Name { get; }

        KindOfTask KindOf { get; }

        /// <summary>The event that starts an external task, e.g. "CAN0_SYNC".</summary>
        string ExternalEvent { get; }

        /// <summary>The priority as text, e.g. "1".</summary>
        string Priority { get; }

        /// <summary>The POU calls of the task (IPou items).</summary>
        IList POUs { get; }

        IPou CreatePOU(string stName);
    }
}
