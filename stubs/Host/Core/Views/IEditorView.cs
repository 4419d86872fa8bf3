// Stand-in for the host's API: a view that shows an object through its editor; the modal kind
// shows it in a dialog form.
using System.Windows.Forms;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.Core.Views
{
    public interface IEditorView : IView
    {
        IEditor Editor { get; }
    }

    public interface IModalEditorView
    {
        IEditor Editor { get; }
        Form Form { get; }
    }
}
