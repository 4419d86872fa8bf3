/*
 * Opens the given path through the operating system shell with the "open" verb, does nothing for a
 * null path, and disposes any process handle returned.
 */
using System.Diagnostics;

namespace GardeNor.Frame.Plugin.Util
{
    public static class ProcessStarter
    {
        public static void ShellExecute(string processPath)
        {
            if(processPath != null)
            {
                Process.Start(new ProcessStartInfo(processPath) { UseShellExecute = true, Verb = "open" })?.Dispose();
            }        
        }
    }
}
