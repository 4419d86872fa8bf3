/*
 * User settings for report headers and footers: two texts, an optional image that is also readable
 * as bytes, the location options, and separate Header and Footer customizations.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public interface IReportCustomization
    {
        bool ShouldPrintInFooter { get; }

        string Text1 { get; set; }
        string Text2 { get; set; }

        Image Image { get; }
        bool HasImage { get; }

        IList<string> LocationOptions { get; }

        byte[] GetImageAsByteArray();

        ReportCustomizations Header { get; }

        ReportCustomizations Footer { get; }
    }
}
