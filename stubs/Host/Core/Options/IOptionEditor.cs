// Stand-in for the host's API: a page of the options dialog.
using System.Windows.Forms;

namespace _3S.CoDeSys.Core.Options
{
    public interface IOptionEditor
    {
        Control CreateControl();
    }
}
