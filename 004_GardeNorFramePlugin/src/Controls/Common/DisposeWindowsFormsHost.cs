/*
 * Unregisters a WindowsFormsHost's keyboard input site when it has one; a null host or missing
 * site is ignored.
 */
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    static class DisposeWindowsFormsHost
    {
        internal static void Unregister(WindowsFormsHost host)
        {
            if (host != null && host is IKeyboardInputSink)
            {
                IKeyboardInputSink keyboardInToDispose = host;
                if (keyboardInToDispose.KeyboardInputSite != null)
                {
                    keyboardInToDispose.KeyboardInputSite.Unregister();
                }
            }
        }
    }
}
