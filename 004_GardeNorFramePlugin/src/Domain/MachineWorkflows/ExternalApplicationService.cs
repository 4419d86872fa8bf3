/*
 * Starts an external program from a path that may be absolute or relative to the project root,
 * either waiting for it to exit or only until it is ready for input. The two public entry points
 * pass a modal flag to the internal overload. That overload first resolves the path with
 * GetAbsolutePath. It then splits the result into a file name and a working directory before
 * starting the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Domain.MachineWorkflows
{
    public class ExternalApplicationService : IExternalApplicationService
    {
        public void OpenExternalApplicationModal(string path)
        {
            this.OpenExternalApplication(path, true);
        }

        public void OpenExternalApplication(string path)
        {
            this.OpenExternalApplication(path, false);
        }

        internal void OpenExternalApplication(string path, bool modal)
        {
            // A null or empty path starts nothing and logs nothing.
            if (string.IsNullOrEmpty(path))
                return;

            string absolutePath = this.GetAbsolutePath(path);

            var process = new Process();
            try
            {
                // Example: "C:\Tools\app.exe" is started in the working directory "C:\Tools". A
                // path with no separator (index -1) leaves the working directory unset. The whole
                // path is the file name, as not every shell looks for it in the working directory.
                int index = absolutePath.LastIndexOf(Path.DirectorySeparatorChar);
                process.StartInfo.FileName = absolutePath;
                if (index > 0)
                {
                    process.StartInfo.WorkingDirectory = absolutePath.Substring(0, index);
                }

                process.Start();

                if (modal)
                {
                    process.WaitForExit();
                }
                else
                {
                    try
                    {
                        process.WaitForInputIdle();
                    }
                    catch (InvalidOperationException)
                    {
                        // The program has started but has no graphical message loop to wait for.
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Start of application <{0}> failed.", path), e);
            }
            finally
            {
                process.Dispose();
            }
        }

        public string GetAbsolutePath(string path)
        {
            string systemPath;

            // case 1: it's an absolute path since it is rooted (a drive letter or root)
            if (Path.IsPathRooted(path))
            {
                systemPath = path;
            }
            else
            {
                systemPath = SpecialPaths.RootPath;

                // The "..\" prefix is kept, so the operating system resolves it upward from the
                // root path.
                if (path.StartsWith(".." + Path.DirectorySeparatorChar))
                {
                    // case 2: relative path to the outside of the project root path
                    systemPath += path;
                }
                else if (path.StartsWith("." + Path.DirectorySeparatorChar))
                {
                    // case 3: relative path inside the project root
                    systemPath += path.Substring(2);
                }
                else
                {
                    // case 4: none of the above: its a path we did not expect, use it as it is...
                    systemPath = path;
                }
            }
            return systemPath;
        }
    }
}
