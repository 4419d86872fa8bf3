using System.Windows.Forms;

namespace GardeNor.Frame.Plugin.Classic
{
    /// <summary>
    /// Hands the screen over from one top-level window to another: the window that is shown takes
    /// the place, size and state of the one that is hidden, so switching between the workflows and
    /// the classic view looks like one window changing its content.
    /// </summary>
    public class ToggleForms
    {
        public void Apply(Form from, Form to)
        {
            // A maximised window reports its normal size through RestoreBounds; a minimised one
            // is shown normal, so the user sees the window that is switched to.
            to.WindowState = FormWindowState.Normal;
            to.StartPosition = FormStartPosition.Manual;
            to.Bounds = from.WindowState == FormWindowState.Normal ? from.Bounds : from.RestoreBounds;
            if (from.WindowState == FormWindowState.Maximized)
            {
                to.WindowState = FormWindowState.Maximized;
            }

            to.Visible = true;
            to.Activate();
            from.Visible = false;
        }
    }
}
