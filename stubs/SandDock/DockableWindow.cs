// Stand-in for the docking library that ships with the host (TD.SandDock): a plain panel that
// docks like any Windows Forms control and shows its child controls; the docking manager's
// floating, tabbing and auto-hide are not rebuilt.
using System.Windows.Forms;

namespace TD.SandDock
{
    public class DockableWindow : UserControl
    {
        /// <summary>Whether the user may close the window; the plain panel has no close button.</summary>
        public bool AllowClose { get; set; } = true;

        /// <summary>Whether the user may collapse the window; the plain panel has no collapse button.</summary>
        public bool AllowCollapse { get; set; } = true;
    }
}
