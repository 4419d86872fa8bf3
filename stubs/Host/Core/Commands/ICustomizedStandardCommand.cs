// Stand-in for the host's API: a plug-in's customisation of a standard command of the host; the
// host routes each member of the original command through it.
using System;
using System.Drawing;

namespace _3S.CoDeSys.Core.Commands
{
    public interface ICustomizedStandardCommand
    {
        Guid OriginalCommandGuid { get; }
        string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand);
        void AddedToUI(ICommand originalCommand);
        void RemovedFromUI(ICommand originalCommand);
        void ExecuteBatch(string[] arguments, ICommand originalCommand);
        string[] GetBatchCommand(ICommand originalCommand);
        Guid GetCategory(ICommand originalCommand);
        string GetDescription(ICommand originalCommand);
        bool GetEnabled(ICommand originalCommand);
        Icon GetLargeIcon(ICommand originalCommand);
        string GetName(ICommand originalCommand);
        Icon GetSmallIcon(ICommand originalCommand);
        string GetToolTipText(ICommand originalCommand);
        bool IsVisible(bool bContextMenu, ICommand originalCommand);
    }
}
