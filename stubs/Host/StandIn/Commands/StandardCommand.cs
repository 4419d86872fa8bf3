// Stand-in for the host's API: what the stand-in's own menu commands share; they take no
// arguments from the user unless they say otherwise.
using System;
using System.Drawing;
using _3S.CoDeSys.Core.Commands;

namespace _3S.CoDeSys.StandIn.Commands
{
    public abstract class StandardCommand : IStandardCommand
    {
        public Guid Category { get { return Guid.Empty; } }
        public abstract string Name { get; }
        public string Description { get { return Name; } }
        public string ToolTipText { get { return Name; } }
        public Icon SmallIcon { get { return null; } }
        public Icon LargeIcon { get { return null; } }
        public virtual bool Enabled { get { return true; } }
        public string[] BatchCommand { get { return new[] { Name.Replace(" ", "") }; } }
        public void AddedToUI() { }
        public void RemovedFromUI() { }
        public bool IsVisible(bool bContextMenu) { return true; }
        public virtual string[] CreateBatchArguments() { return new string[0]; }
        public abstract void ExecuteBatch(string[] arguments);
    }
}
