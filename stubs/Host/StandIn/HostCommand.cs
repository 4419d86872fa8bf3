// Stand-in for the host's API: the common shape of the host's own menu commands that the frame
// runs by their GUID (always enabled, no icons, no batch arguments).
using System;
using System.Drawing;
using _3S.CoDeSys.Core.Commands;

namespace _3S.CoDeSys.StandIn
{
    public abstract class HostCommand : IStandardCommand
    {
        public abstract Guid Category { get; }
        public abstract string Name { get; }
        public string Description { get { return Name; } }
        public string ToolTipText { get { return Name; } }
        public Icon SmallIcon { get { return null; } }
        public Icon LargeIcon { get { return null; } }
        public bool Enabled { get { return true; } }
        public string[] BatchCommand { get { return new string[0]; } }
        public void AddedToUI() { }
        public void RemovedFromUI() { }
        public bool IsVisible(bool bContextMenu) { return !bContextMenu; }
        public string[] CreateBatchArguments() { return new string[0]; }
        public abstract void ExecuteBatch(string[] arguments);
    }
}
