// Stand-in for the host's API: events of the frame when views open and close.
using System;
using System.ComponentModel;

namespace _3S.CoDeSys.Core.Views
{
    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(IView view) { View = view; }
        public IView View { get; private set; }
    }

    public class ViewCancelEventArgs : CancelEventArgs
    {
        public ViewCancelEventArgs(IView view) { View = view; }
        public IView View { get; private set; }
    }

    public class ModalViewCancelEventArgs : CancelEventArgs
    {
        public ModalViewCancelEventArgs(IModalEditorView view) { View = view; }
        public IModalEditorView View { get; private set; }
    }

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public delegate void ViewCancelEventHandler(object sender, ViewCancelEventArgs e);

    public delegate void ModalViewCancelEventHandler(object sender, ModalViewCancelEventArgs e);

    /// <summary>Says whether a command is shown in a context menu.</summary>
    public delegate bool ContextMenuFilterCallback(Guid commandGuid);
}
