using System.Drawing.Printing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    /// <summary>
    /// Prints the report pages straight to the printer, without the progress dialog that a
    /// PrintDocument shows by default.
    /// </summary>
    public class ReportPrintController : StandardPrintController
    {
    }
}
