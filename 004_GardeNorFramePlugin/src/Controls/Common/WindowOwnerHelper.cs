/*
 * Makes the active Windows Forms form the native owner of a WPF window through
 * WindowInteropHelper; when no form is active, the owner is left unchanged.
 */
using System.Windows;
using System.Windows.Interop;
using Form = System.Windows.Forms.Form;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    public static class WindowOwnerHelper
    {
        public static void SetMainFormAsWindowOwner(Window wpfWindowToSetOwnerFor)
        {
            var windowInteropHelper = new WindowInteropHelper(wpfWindowToSetOwnerFor);
            var winformOwner = Form.ActiveForm;
            if (winformOwner != null)
                windowInteropHelper.Owner = winformOwner.Handle;
        }
    }
}
