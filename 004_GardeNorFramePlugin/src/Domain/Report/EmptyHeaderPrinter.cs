/*
 * Implements IHeaderPrinter with nothing to print: every BuildHeader and BuildFooter overload is
 * empty and leaves the Graphics untouched, and both height calculations return zero, so it fits
 * wherever a header printer is required but no header or footer should appear.
 */
using System.Drawing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class EmptyHeaderPrinter : IHeaderPrinter
    {
        public void BuildHeader(Graphics graphics, string left, string middle, string right)
        {
        }

        public void BuildHeader(Graphics graphics, object left, object middle, object right)
        {
        }

        public void BuildFooter(Graphics graphics, object left, object middle, object right)
        {
        }

        public void BuildHeader(Graphics graphics, string left, string middle, System.Drawing.Image right)
        {
        }

        public void BuildFooter(Graphics graphics, string left, string middle, string right)
        {
        }

        /// <summary>
        /// Zero matches the empty Build methods: no height is asked for content that is never
        /// drawn.
        /// </summary>
        public int CalculateHeaderHeight()
        {
            return 0;
        }


        public int CalculateFooterHeight()
        {
            return 0;
        }

        #region IHeaderPrinter Members


        public void BuildHeader(Graphics graphics, string pageTitle, string projectName, int pageNumber, int numberOfPages)
        {

        }

        public void BuildFooter(Graphics graphics, string left, string middle, System.Drawing.Image right)
        {
            
        }

        public void BuildFooter(Graphics graphics, string pageTitle, string projectName, int pageNumber, int numberOfPages)
        {
            
        }

        #endregion
    }
}
