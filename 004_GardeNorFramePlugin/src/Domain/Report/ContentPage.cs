using System.Drawing;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    /// <summary>
    /// A report page holding chapter content: each element is an image drawn below the previous
    /// one, the first element of a chapter under the chapter title. The page is named after the
    /// first chapter that starts on it.
    /// </summary>
    public class ContentPage : Page
    {
        public ContentPage(Graphics measurementGraphics, int pageWidth, int pageHeight, IHeaderPrinter headerPrinter)
            : base(measurementGraphics, pageWidth, pageHeight, headerPrinter)
        {
        }

        /// <summary>
        /// Height a chapter title takes on a page of the given width, the gap below it included.
        /// </summary>
        public static float CalculateTitleHeight(Graphics graphics, string title, int pageWidth)
        {
            return graphics.MeasureString(title, titleFont, pageWidth).Height + padding;
        }

        /// <summary>
        /// Whether the element, with the title above it unless the title is null, fits in the
        /// space left on this page.
        /// </summary>
        public bool CanAppend(string title, Image element)
        {
            float height = element.GetSizeInHundretsOfInch().Height;
            if (title != null)
                height += CalculateTitleHeight(graphics, title, pageWidth);

            return CanAppend(height);
        }

        /// <summary>
        /// Draws the title (unless null) and the element below what the page already holds.
        /// </summary>
        public void Append(string title, Image element)
        {
            if (title != null)
            {
                if (Title == null)
                    Title = title;

                graphics.DrawString(title, titleFont, textBrush, new RectangleF(0, consumedHeight, pageWidth, pageHeight));
                consumedHeight += CalculateTitleHeight(graphics, title, pageWidth);
            }

            graphics.DrawImage(element, 0, consumedHeight);
            consumedHeight += element.GetSizeInHundretsOfInch().Height + padding;
        }
    }
}
