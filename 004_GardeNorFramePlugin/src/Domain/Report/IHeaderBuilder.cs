using System.Drawing;
using System.Drawing.Printing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    /// <summary>
    /// Fills headers and footers from the user's report customization.
    /// </summary>
    public interface IHeaderBuilder
    {
        /// <summary>
        /// If the user defined the customer to add an image to the header (background, logo...) this function returns true.
        /// </summary>
        bool HeaderHasImage { get; }

        /// <summary>
        /// Build the header with the information provided by the user using an IReportCustomization interface
        /// </summary>
        void BuildHeader(Graphics graphics, IHeaderPrinter headerPrinter, string pageTitle, string projectName, int pageNumber, int numberOfPages);

        /// <summary>
        /// Build the footer with the information provided by the user using an IReportCustomization interface
        /// </summary>
        void BuildFooter(Graphics graphics, IHeaderPrinter headerPrinter, string pageTitle, string projectName, int pageNumber, int numberOfPages);
    }
}
