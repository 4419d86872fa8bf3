// Stand-in for the host's API: the engine's command manager (ICommandManager and its later versions).
using System;
using _3S.CoDeSys.Core.Commands;

namespace _3S.CoDeSys.Core
{
    public interface ICommandManager
    {
        ICommand GetCommand(Guid commandGuid);
    }

    public interface ICommandManager2 : ICommandManager
    {
        void ExecuteCommand(Guid commandGuid, string[] arguments);
        void ExecuteStandardCommand(Guid commandGuid, bool bInvokedByContextMenu);
    }

    public interface ICommandManager3 : ICommandManager2
    {
        string[] CreateStandardCommandBatchArguments(Guid commandGuid, bool bInvokedByContextMenu);
        bool GetCommandEnabled(Guid commandGuid);
    }
}
