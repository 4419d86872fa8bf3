/*
 * Draws page headers and footers onto a Graphics and reports their heights. Each side has two
 * overloads: one taking page information and one taking three plain objects for the left, middle
 * and right.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public interface IHeaderPrinter
    {
        int CalculateHeaderHeight();
        int CalculateFooterHeight();
        void BuildHeader(Graphics graphics, string pageTitle, string projectName, int pageNumber, int numberOfPages);
        void BuildFooter(Graphics graphics, string pageTitle, string projectName, int pageNumber, int numberOfPages);
        void BuildHeader(Graphics graphics, object left, object middle, object right);
        void BuildFooter(Graphics graphics, object left, object middle, object right);
    }
}
