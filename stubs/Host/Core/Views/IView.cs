// Stand-in for the host's API: a view docked in the host's frame.
using System.Windows.Forms;

namespace _3S.CoDeSys.Core.Views
{
    public interface IView
    {
        string Caption { get; }
        Control Control { get; }
    }
}
