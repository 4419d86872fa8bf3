/*
 * Converts between file-system paths and the paths as the Windows shell displays them, which can
 * differ from the file-system names. Both directions start from the desktop IShellFolder and work
 * one path component at a time. One direction asks the parent folder for a component's display
 * name, and the other searches the parent's child folders for a matching display name and takes
 * its parsing name. A component the shell cannot resolve is copied unchanged. One static unmanaged
 * buffer receives the STRRET from GetDisplayNameOf; each public method allocates it on entry and
 * frees it in a finally block, so conversions must run one at a time.
 */
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Util.Win32Shell;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using static GardeNor.Frame.Plugin.Util.Win32Shell.ShellAPIDefinitions;

namespace GardeNor.Frame.Plugin.Util
{
    public class PathTransformer
    {
        /// <summary>
        /// Shared STRRET buffer used by GetDisplayNameOf. It is non-zero only between
        /// AllocateStringBuffer and FreeStringBuffer within a public call.
        /// </summary>
        private static IntPtr ptrStr = IntPtr.Zero;

        /// <summary>
        /// Keeps the first component as it is and, for every later component, binds the shell
        /// folder of the file-system path accumulated so far, parses the component inside it and
        /// appends its in-folder display name. It returns null when the desktop folder is
        /// unavailable or the path is empty or invalid.
        /// </summary>
        public static string SystemPathToLocatedPath(string originalPath)
        {
            string transformedLocatedPath = null;

            AllocateStringBuffer();
            try
            {
                IntPtr desktopShellFolderPtr;
                int result = SHGetDesktopFolder(out desktopShellFolderPtr);
                if (result == 0 && desktopShellFolderPtr != IntPtr.Zero)
                {
                    if (!string.IsNullOrEmpty(originalPath) && IsValidPathString(originalPath))
                    {
                        using (System.IO.ShellFolder desktopShellFolder = new System.IO.ShellFolder(desktopShellFolderPtr))
                        {
                            // Sized for 260 characters, the same limit passed to StrRetToBuf when
                            // the name is copied out.
                            StringBuilder displayName = new StringBuilder(260);
                            string[] pathComponentsToAnalyzeArray = originalPath.Split(System.IO.Path.DirectorySeparatorChar);
                            // The root gets a trailing separator so that the first lookup parses a
                            // drive root, e.g. "C:\".
                            string accumulatedPath = pathComponentsToAnalyzeArray[0] + System.IO.Path.DirectorySeparatorChar;
                            int i = 1;
                            // Example: "C:\Users\Public" splits into "C:", "Users" and "Public".
                            // The first pass looks up "Users" in "C:\", and the second looks up
                            // "Public" in "C:\Users". The result is "C:" followed by each returned
                            // display name.
                            transformedLocatedPath = pathComponentsToAnalyzeArray[0];
                            while (i < pathComponentsToAnalyzeArray.Length)
                            {
                                IntPtr accumulatedPidlPtr;
                                // Cleared so that a failed lookup falls back to the
                                // raw component instead of reusing the previous
                                // component's name.
                                displayName.Length = 0;
                                result = ParseDisplayName(desktopShellFolder, accumulatedPath, out accumulatedPidlPtr);
                                if (accumulatedPidlPtr != IntPtr.Zero && result == 0)
                                {
                                    IntPtr shellFolderPtrOfAccumulatedPath;
                                    result = desktopShellFolder.BindToObject(accumulatedPidlPtr, IntPtr.Zero, ref ShellAPIDefinitions.IID_IShellFolder, out shellFolderPtrOfAccumulatedPath);
                                    if (shellFolderPtrOfAccumulatedPath != IntPtr.Zero && result == 0)
                                    {
                                        using (System.IO.ShellFolder shellFolderOfAccumulatedPath = new System.IO.ShellFolder(shellFolderPtrOfAccumulatedPath))
                                        {
                                            IntPtr pidlPtr;
                                            if (ParseDisplayName(shellFolderOfAccumulatedPath, pathComponentsToAnalyzeArray[i], out pidlPtr) == 0)
                                            {
                                                GetDisplayNameOf(shellFolderOfAccumulatedPath, SHGNO.INFOLDER, pidlPtr, displayName);
                                            }
                                            if (pidlPtr != IntPtr.Zero)
                                            {
                                                Marshal.FreeCoTaskMem(pidlPtr);
                                            }
                                        }
                                    }
                                }
                                if (accumulatedPidlPtr != IntPtr.Zero)
                                {
                                    Marshal.FreeCoTaskMem(accumulatedPidlPtr);
                                }
                                if (displayName.Length > 0)
                                {
                                    transformedLocatedPath = transformedLocatedPath + System.IO.Path.DirectorySeparatorChar + displayName.ToString();
                                }
                                else
                                {
                                    transformedLocatedPath = transformedLocatedPath + System.IO.Path.DirectorySeparatorChar + pathComponentsToAnalyzeArray[i];
                                }
                                // The accumulated path always grows with the raw component rather
                                // than the display name, because the next parse needs a
                                // file-system path.
                                AppendToPath(ref accumulatedPath, pathComponentsToAnalyzeArray[i]);
                                ++i;
                            }
                        }
                    }
                }
            }
            finally
            {
                FreeStringBuffer();
            }
            return transformedLocatedPath;
        }

        /// <summary>
        /// Starts from the path root and takes components off the front one at a time. For each
        /// component it binds the shell folder of the system path built so far, searches that
        /// folder's subfolders for one whose display name matches, and appends that folder's
        /// parsing name, or appends the component unchanged when nothing matches. It returns null
        /// under the same conditions as the opposite conversion.
        /// </summary>
        public static string LocatedPathToSystemPath(string originalPath)
        {
            string transformedSystemPath = null;

            AllocateStringBuffer();
            try
            {
                IntPtr desktopShellFolderPtr;
                int result = SHGetDesktopFolder(out desktopShellFolderPtr);
                if (result == 0 && desktopShellFolderPtr != IntPtr.Zero)
                {
                    if (!string.IsNullOrEmpty(originalPath) && IsValidPathString(originalPath))
                    {
                        using (System.IO.ShellFolder desktopShellFolder = new System.IO.ShellFolder(desktopShellFolderPtr))
                        {
                            // For a path without a root, GetPathRoot yields an empty string, so
                            // the whole path is treated as components.
                            transformedSystemPath = System.IO.Path.GetPathRoot(originalPath);
                            StringBuilder tranformedFolderName = new StringBuilder(260);
                            string folderListToBeAnalyzed = originalPath.Substring(transformedSystemPath.Length);
                            while (!string.IsNullOrEmpty(folderListToBeAnalyzed))
                            {
                                string folderToBeAnalyzed;
                                IntPtr pidlPtr;
                                bool found = false;
                                string[] pathComponentsToAnalyzeArray = folderListToBeAnalyzed.Split(System.IO.Path.DirectorySeparatorChar);
                                if (pathComponentsToAnalyzeArray != null && pathComponentsToAnalyzeArray.Length > 0)
                                {
                                    folderToBeAnalyzed = pathComponentsToAnalyzeArray[0];
                                    // The +1 skips the separator. Example: "A\B" (length 3 > 1 +
                                    // 1) leaves "B", while "B" or "A\" (length 2, not > 2) ends
                                    // the loop by setting the list to null, so a trailing
                                    // separator is dropped.
                                    if (folderListToBeAnalyzed.Length > folderToBeAnalyzed.Length + 1)
                                    {
                                        folderListToBeAnalyzed = folderListToBeAnalyzed.Substring(folderToBeAnalyzed.Length + 1);
                                    }
                                    else
                                    {
                                        folderListToBeAnalyzed = null;
                                    }
                                    // The parent is re-parsed from the desktop on every pass using
                                    // the already converted system path, so each search runs
                                    // inside the real parent folder.
                                    result = ParseDisplayName(desktopShellFolder, transformedSystemPath, out pidlPtr);
                                    if (pidlPtr != IntPtr.Zero && result == 0)
                                    {
                                        IntPtr shellFolderPtr;
                                        result = desktopShellFolder.BindToObject(pidlPtr, IntPtr.Zero, ref ShellAPIDefinitions.IID_IShellFolder, out shellFolderPtr);
                                        if (shellFolderPtr != IntPtr.Zero && result == 0)
                                        {
                                            using (System.IO.ShellFolder shellFolder = new System.IO.ShellFolder(shellFolderPtr))
                                            {
                                                found = SearchSubDir(desktopShellFolder, shellFolder, tranformedFolderName, folderToBeAnalyzed);
                                                if (found)
                                                {
                                                    // A separator is added only when one is missing,
                                                    // e.g. a root such as "C:\" already ends with one.
                                                    if (transformedSystemPath.Length <= 0
                                                        || !transformedSystemPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                                                    {
                                                        transformedSystemPath = transformedSystemPath + System.IO.Path.DirectorySeparatorChar;
                                                    }
                                                    transformedSystemPath += tranformedFolderName.ToString();
                                                }
                                            }
                                        }
                                    }
                                    if (pidlPtr != IntPtr.Zero)
                                    {
                                        Marshal.FreeCoTaskMem(pidlPtr);
                                    }
                                    if (!found)
                                    {
                                        if (transformedSystemPath.Length <= 0
                                            || !transformedSystemPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                                        {
                                            transformedSystemPath = transformedSystemPath + System.IO.Path.DirectorySeparatorChar;
                                        }
                                        transformedSystemPath += folderToBeAnalyzed;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                FreeStringBuffer();
            }
            return transformedSystemPath;
        }

        /// <summary>
        /// Thin wrapper that discards the attribute outputs and returns the shell HRESULT, where 0
        /// means success and pidlPtr is set.
        /// </summary>
        private static int ParseDisplayName(System.IO.ShellFolder shellFolder, string path, out IntPtr pidlPtr)
        {
            uint attributes = 0;
            SFGAO pdwAttributes = 0;
            int result = shellFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, path, ref attributes, out pidlPtr, ref pdwAttributes);

            return result;
        }

        /// <summary>
        /// AllocateStringBuffer must have run first, since ptrStr is written to. The first 32-bit
        /// value of the buffer is zeroed before the call. On success StrRetToBuf copies at most 260
        /// characters into the builder, and the method returns 0 only if both steps succeed.
        /// </summary>
        private static int GetDisplayNameOf(System.IO.ShellFolder shellFolder, SHGNO flags, IntPtr pidlPtr, StringBuilder transformedFolderName)
        {
            System.Runtime.InteropServices.Marshal.WriteInt32(ptrStr, 0, 0);
            int result = shellFolder.GetDisplayNameOf(pidlPtr, flags, ptrStr);
            if (result == 0)
            {
                result = ShellAPIDefinitions.StrRetToBuf(ptrStr, pidlPtr, transformedFolderName, 260);
            }
            return result;
        }

        /// <summary>
        /// A null path or null suffix leaves path unchanged. Otherwise a separator is inserted only
        /// when path does not already end with one.
        /// </summary>
        private static void AppendToPath(ref string path, string toBeAppended)
        {
            if (path != null && toBeAppended != null)
            {
                if (path.Length <= 0 || !path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    path = path + System.IO.Path.DirectorySeparatorChar;
                }
                path = path + toBeAppended;
            }
        }

        /// <summary>
        /// Uses Path.GetDirectoryName only as a probe: any exception it throws marks the string
        /// invalid, and the result itself is ignored.
        /// </summary>
        private static bool IsValidPathString(string path)
        {
            bool validPathString = true;
            try
            {
                System.IO.Path.GetDirectoryName(path);
            }
            catch
            {
                validPathString = false;
            }
            return validPathString;
        }

        /// <summary>
        /// Enumerates only the subfolders of shellFolder and compares each child's normal display
        /// name, obtained through the desktop folder, with the wanted component using exact,
        /// case-sensitive string equality. On the first match the builder is overwritten with the
        /// child's in-folder parsing name and true is returned. When false is returned, the
        /// builder's content is not a result.
        /// </summary>
        private static bool SearchSubDir(System.IO.ShellFolder desktopShellFolder, System.IO.ShellFolder shellFolder, StringBuilder tranformedFolderName, string folderToBeTransformed)
        {
            IntPtr enumIDListPtr = IntPtr.Zero;
            SHCONTF contFlag = SHCONTF.FOLDERS;
            bool found = false;

            int result = shellFolder.EnumObjects(IntPtr.Zero, contFlag, out enumIDListPtr);

            if (result == 0)
            {
                IEnumIDList enumIDList = null;
                try
                {
                    enumIDList = (IEnumIDList)System.Runtime.InteropServices.Marshal.GetTypedObjectForIUnknown(enumIDListPtr, typeof(IEnumIDList));
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    enumIDList = null;
                }

                if (enumIDList != null)
                {
                    IntPtr nextItemPtr;
                    int nbItems;
                    // The loop stops at the first match, when Next stops returning success, or
                    // when Next returns no item.
                    while (!found && enumIDList.Next(1, out nextItemPtr, out nbItems) == 0 && nbItems == 1)
                    {
                        tranformedFolderName.Length = 0;
                        if (GetDisplayNameOf(desktopShellFolder, SHGNO.NORMAL, nextItemPtr, tranformedFolderName) == 0)
                        {
                            if (tranformedFolderName.ToString() == folderToBeTransformed)
                            {
                                tranformedFolderName.Length = 0;
                                if (GetDisplayNameOf(shellFolder, SHGNO.INFOLDER | SHGNO.FORPARSING, nextItemPtr, tranformedFolderName) == 0)
                                {
                                    found = true;
                                }
                            }
                        }
                        Marshal.FreeCoTaskMem(nextItemPtr);
                    }
                    try
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(enumIDList);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }
            }

            // Releases the raw interface pointer from EnumObjects, which is separate from the
            // runtime wrapper released above, and is done whether or not the wrapper could be
            // created.
            if (enumIDListPtr != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Release(enumIDListPtr);
            }
            return found;
        }
        /// <summary>
        /// Each call overwrites the field with a fresh block, so every allocation must be paired
        /// with FreeStringBuffer, as the finally blocks ensure.
        /// </summary>
        private static void AllocateStringBuffer()
        {
            ptrStr = Marshal.AllocCoTaskMem(524);
        }

        private static void FreeStringBuffer()
        {
            if (ptrStr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(ptrStr);
            }
            ptrStr = IntPtr.Zero;
        }
    }
}
