using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GardeNor.Frame.Plugin.Util.Win32Shell
{
    /// <summary>
    /// Flags, interface id and entry points of the Windows shell used with IShellFolder.
    /// </summary>
    public static class ShellAPIDefinitions
    {
        /// <summary>
        /// Attributes of a shell item (SFGAO_*).
        /// </summary>
        [Flags]
        public enum SFGAO : uint
        {
            FILESYSANCESTOR = 0x10000000,
            FOLDER = 0x20000000,
            FILESYSTEM = 0x40000000,
        }

        /// <summary>
        /// Which items IShellFolder.EnumObjects lists (SHCONTF_*).
        /// </summary>
        [Flags]
        public enum SHCONTF : uint
        {
            FOLDERS = 0x0020,
            NONFOLDERS = 0x0040,
            INCLUDEHIDDEN = 0x0080,
        }

        /// <summary>
        /// Kind of name IShellFolder.GetDisplayNameOf returns (SHGDN_*).
        /// </summary>
        [Flags]
        public enum SHGNO : uint
        {
            NORMAL = 0x0000,
            INFOLDER = 0x0001,
            FOREDITING = 0x1000,
            FORADDRESSBAR = 0x4000,
            FORPARSING = 0x8000,
        }

        /// <summary>
        /// Not read-only: BindToObject takes it by reference.
        /// </summary>
        public static Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");

        /// <summary>
        /// Gives the desktop's IShellFolder, the root of the shell namespace; the caller releases it.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(out IntPtr ppshf);

        /// <summary>
        /// Copies the name in a STRRET (from GetDisplayNameOf) into the buffer and frees the STRRET's
        /// own string.
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "StrRetToBufW", CharSet = CharSet.Unicode)]
        public static extern int StrRetToBuf(IntPtr pstr, IntPtr pidl, StringBuilder pszBuf, int cchBuf);
    }
}
