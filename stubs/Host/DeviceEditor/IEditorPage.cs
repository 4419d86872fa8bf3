// Stand-in for the host's API: a page an editor shows in its frame; implemented by the plug-ins.
using System.Drawing;
using System.Windows.Forms;

namespace _3S.CoDeSys.DeviceEditor
{
    public interface IEditorPage
    {
        Control Control { get; }
        Icon Icon { get; }
        string PageName { get; }
        string PageIdentifier { get; }
    }

    public interface IEditorPageAppearance
    {
    }
}
