// Stand-in for the host's API: the command manager finds a command by its [TypeGuid] through the
// component manager and runs it in batch mode.
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>
    /// Looks commands up by guid in the component manager; a standard run takes arguments from the
    /// command's CreateBatchArguments and skips execution when they are null.
    /// </summary>
    public class CommandManager : ICommandManager3
    {
        public ICommand GetCommand(Guid commandGuid)
        {
            return ComponentManager.Singleton.CreateInstance(commandGuid) as ICommand;
        }

        public void ExecuteCommand(Guid commandGuid, string[] arguments)
        {
            ICommand command = GetCommand(commandGuid);
            if (command == null)
                throw new ArgumentException("No command " + commandGuid);
            command.ExecuteBatch(arguments);
        }

        public void ExecuteStandardCommand(Guid commandGuid, bool bInvokedByContextMenu)
        {
            string[] arguments = CreateStandardCommandBatchArguments(commandGuid, bInvokedByContextMenu);
            if (arguments != null)
                ExecuteCommand(commandGuid, arguments);
        }

        public string[] CreateStandardCommandBatchArguments(Guid commandGuid, bool bInvokedByContextMenu)
        {
            IStandardCommand command = GetCommand(commandGuid) as IStandardCommand;
            return command == null ? new string[0] : command.CreateBatchArguments();
        }

        public bool GetCommandEnabled(Guid commandGuid)
        {
            ICommand command = GetCommand(commandGuid);
            return command != null && command.Enabled;
        }
    }
}
