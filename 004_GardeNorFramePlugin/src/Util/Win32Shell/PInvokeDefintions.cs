/*
 * Declares two Windows shell COM interfaces for interop. IShellFolder enumerates and describes a
 * folder's items, and IEnumIDList walks the item ID lists it yields. Both are InterfaceIsIUnknown,
 * so methods map to native slots by declaration order, and members must not be reordered or
 * inserted. PreserveSig makes every method return its HRESULT as an int instead of throwing, so
 * callers must check each result themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace GardeNor.Frame.Plugin.Util.Win32Shell
{
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214F2-0000-0000-C000-000000000046")]
    public interface IEnumIDList
    {
        [PreserveSig]
        int Next(int celt, out IntPtr rgelt, out int pceltFetched);

        [PreserveSig]
        int Skip(int celt);

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(out IEnumIDList ppenum);
    }

    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    public interface IShellFolder
    {
        [PreserveSig]
        int ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, ref uint pchEaten, out IntPtr ppidl, ref ShellAPIDefinitions.SFGAO pdwAttributes);

        /// <summary>
        /// The enumerator comes back as a raw IntPtr rather than as an IEnumIDList, so the caller
        /// must wrap it, for example with Marshal.GetObjectForIUnknown, before calling Next.
        /// </summary>
        [PreserveSig]
        int EnumObjects(IntPtr hwnd, ShellAPIDefinitions.SHCONTF grfFlags, out IntPtr enumIDList);

        [PreserveSig]
        int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

        [PreserveSig]
        int BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

        [PreserveSig]
        int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

        [PreserveSig]
        int CreateViewObject(IntPtr hwndOwner, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);

        [PreserveSig]
        int GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, ref ShellAPIDefinitions.SFGAO rgfInOut);

        [PreserveSig]
        int GetUIObjectOf(IntPtr hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, out IntPtr ppv);

        [PreserveSig]
        int GetDisplayNameOf(IntPtr pidl, ShellAPIDefinitions.SHGNO uFlags, IntPtr lpName);

        [PreserveSig]
        int SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, ShellAPIDefinitions.SHGNO uFlags, out IntPtr ppidlOut);
    }
}
