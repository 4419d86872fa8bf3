using System.Drawing.Printing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    /// <summary>
    /// Builds a print document used for preview.
    /// </summary>
    public interface IPreviewPagePrinter
    {
        /// <summary>
        /// Creates PrintDocument that can be passed to a print preview dialog.
        /// </summary>
        /// <returns>The PrintDocument that can be previewed</returns>
        PrintDocument CreatePreviewPage();
    }
}
