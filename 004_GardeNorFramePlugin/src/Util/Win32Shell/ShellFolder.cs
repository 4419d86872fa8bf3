/*
 * Wraps a raw IShellFolder COM pointer in a runtime callable wrapper and forwards four
 * IShellFolder calls to it, returning their HRESULTs unchanged. The instance holds both the
 * wrapper and the raw pointer, and Dispose releases each of them.
 */
using System.Runtime.InteropServices;
using GardeNor.Frame.Plugin.Util.Win32Shell;

namespace System.IO
{
    /// <summary>
    /// Owns an IShellFolder pointer (from SHGetDesktopFolder or BindToObject) and releases it when
    /// disposed.
    /// </summary>
    public sealed class ShellFolder : IDisposable
    {
        private IntPtr pointer;
        private IShellFolder shellFolder;

        public ShellFolder(IntPtr shellFolderPointer)
        {
            pointer = shellFolderPointer;
            // The raw pointer is kept beside the wrapper so that Dispose can also release the
            // reference the pointer arrived with.
            shellFolder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(shellFolderPointer, typeof(IShellFolder));
        }

        public int ParseDisplayName(IntPtr hwnd, IntPtr pbc, string displayName, ref uint eaten, out IntPtr pidl, ref ShellAPIDefinitions.SFGAO attributes)
        {
            return shellFolder.ParseDisplayName(hwnd, pbc, displayName, ref eaten, out pidl, ref attributes);
        }

        public int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv)
        {
            return shellFolder.BindToObject(pidl, pbc, ref riid, out ppv);
        }

        /// <summary>
        /// name must point to STRRET memory the caller allocates; StrRetToBuf then copies the name
        /// out of it.
        /// </summary>
        public int GetDisplayNameOf(IntPtr pidl, ShellAPIDefinitions.SHGNO flags, IntPtr name)
        {
            return shellFolder.GetDisplayNameOf(pidl, flags, name);
        }

        public int EnumObjects(IntPtr hwnd, ShellAPIDefinitions.SHCONTF flags, out IntPtr enumIDList)
        {
            return shellFolder.EnumObjects(hwnd, flags, out enumIDList);
        }

        public void Dispose()
        {
            // Each reference is cleared after release, so a second Dispose does nothing.
            if (shellFolder != null)
            {
                Marshal.ReleaseComObject(shellFolder);
                shellFolder = null;
            }
            if (pointer != IntPtr.Zero)
            {
                Marshal.Release(pointer);
                pointer = IntPtr.Zero;
            }
        }
    }
}
