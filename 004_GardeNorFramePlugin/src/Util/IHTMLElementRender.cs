/*
 * COM interop view that lets an HTML element draw onto a device context given as a raw handle. The
 * methods map to native slots by declaration order, so they must not be reordered.
 */
using System.Runtime.InteropServices;
using System;

namespace GardeNor.Frame.Plugin.Util
{

    [ComImport]
    [Guid("3050f669-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IHTMLElementRender
    {
        void DrawToDC([In]IntPtr hDC);
        void SetDocumentPrinter([In, MarshalAs(UnmanagedType.BStr)] string bstrPrinterName, [In]IntPtr hDC);
    }
    
}
