// Stand-in for the host's API: a command of the host's menus; plug-ins implement it, the command
// manager runs it by its [TypeGuid].
using System;
using System.Drawing;

namespace _3S.CoDeSys.Core.Commands
{
    public interface ICommand
    {
        Guid Category { get; }
        string Name { get; }
        string Description { get; }
        string ToolTipText { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        bool Enabled { get; }
        string[] BatchCommand { get; }
        void AddedToUI();
        void RemovedFromUI();
        bool IsVisible(bool bContextMenu);
        void ExecuteBatch(string[] arguments);
    }
}
