/*
 * Draws a page's header and footer bands onto a GDI+ Graphics: three slots (left, centre, right),
 * each holding either text or an image, followed by a horizontal black rule across the page width.
 * The object-typed overloads pick text or image drawing at run time, and the string/Image
 * overloads draw directly. Each image is disposed right after it is drawn, so a caller must not
 * reuse an image it passes in. The page-data overloads hand layout to the injected header builder,
 * and CalculateHeaderHeight and CalculateFooterHeight report the band heights the bands need.
 */
using System.Drawing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class HeaderPrinter : IHeaderPrinter
    {
        /// <summary>
        /// Side length of the square each image is drawn into; it is also the header height when
        /// the builder reports an image, and the y of the header rule.
        /// </summary>
        private const int logoHeight = 50;

        /// <summary>
        /// Static, so it is read from Page.bodyFont once for all instances; header text and footer
        /// heights are both twice this value.
        /// </summary>
        protected static readonly int padding = Page.bodyFont.Height;

        private readonly StringFormat centreFontFormat = new StringFormat {Alignment = StringAlignment.Center};
        private readonly Font headerFooterFont = new Font("Arial", 10);

        private readonly IHeaderBuilder headerBuilder;
        private readonly int pageWidth;

        private readonly StringFormat rightFontFormat = new StringFormat {Alignment = StringAlignment.Far};

        private readonly int pageHeight;

        public HeaderPrinter(int pageWidth, int pageHeight, IHeaderBuilder headerBuilder)
        {
            this.pageWidth = pageWidth;
            this.pageHeight = pageHeight;
            this.headerBuilder = headerBuilder;
        }

        /// <summary>
        /// The header always starts at y 0, so BuildLine puts its rule at logoHeight, even when the
        /// header holds only text.
        /// </summary>
        public void BuildHeader(Graphics graphics, object left, object middle, object right)
        {
            this.BuildLine(graphics, 0, left, middle, right);
        }

        private void BuildLine(Graphics graphics, float startHeight, object left, object middle, object right)
        {
            this.DrawLeft(graphics, startHeight, left);
            DrawCenter(graphics, startHeight, middle);
            DrawRight(graphics, startHeight, right);
            // A header's rule is drawn at the logo height; a footer's sits half a padding above
            // its text.
            var lineHeight = startHeight > 0 ? startHeight - padding/2f : logoHeight;
            graphics.DrawLine(Pens.Black, 0, lineHeight, this.pageWidth, lineHeight);
        }

        private void DrawRight(Graphics graphics, float startHeight, object right)
        {
            // A value that is neither a string nor an Image, null included, draws nothing in its
            // slot, but BuildLine still draws the rule.
            if (right is string)
            {
                this.DrawRight(graphics, startHeight, right as string);
            }
            else if (right is Image)
            {
                DrawRight(graphics, startHeight, right as Image);
            }
        }

        private void DrawCenter(Graphics graphics, float startHeight, object center)
        {
            if (center is string)
            {
                DrawCenter(graphics, startHeight, center as string);
            }
            else if (center is Image)
            {
                DrawCenter(graphics, startHeight, (center as Image));
            }
        }

        private void DrawLeft(Graphics graphics, float startHeight, object left)
        {
            if (left is string)
            {
                this.DrawLeft(graphics, startHeight, (left as string));
            }
            else if (left is Image)
            {
                DrawLeft(graphics, startHeight, (left as Image));
            }
        }

        public void BuildFooter(Graphics graphics, string left, string middle, Image right)
        {
            // The footer height is 2 × padding, so the text starts one padding above the page
            // bottom. For example, with padding 16 and pageHeight 1000, the text is drawn at y 984
            // and the rule at 976.
            var startHeight = pageHeight - GetFooterHeight()/2;
            // This overload's BuildLine takes the strings and image in a different parameter
            // order; its rule is drawn half a padding above the footer text.
            this.BuildLine(graphics, left, startHeight, middle, right);
        }

        public void BuildFooter(Graphics graphics, object left, object middle, object right)
        {
            var startHeight = pageHeight - GetFooterHeight()/2;
            this.BuildLine(graphics, startHeight, left, middle, right);
        }

        public void BuildFooter(Graphics graphics, string pageTitle, string projectName, int pageNumber,
            int numberOfPages)
        {
            // Passes this printer to the builder together with the page data; the builder decides
            // what goes in each slot.
            this.headerBuilder.BuildFooter(graphics, this, pageTitle, projectName, pageNumber, numberOfPages);
        }

        private void BuildLine(Graphics graphics, string left, float startHeight, string middle, Image right)
        {
            this.DrawLeft(graphics, startHeight, left);
            DrawCenter(graphics, startHeight, middle);
            DrawRight(graphics, startHeight, right);
            graphics.DrawLine(Pens.Black, 0, startHeight - padding/2f, this.pageWidth, startHeight - padding/2f);
        }

        public void BuildFooter(Graphics graphics, string left, string middle, string right)
        {
            var startHeight = pageHeight - GetFooterHeight()/2;
            // This gives the same rule position as the other footer overloads; it is only computed
            // here rather than inside BuildLine.
            var lineHeight = startHeight - padding/2f;
            BuildLine(startHeight, graphics, left, middle, right, lineHeight);
        }

        private void BuildLine(float startHeight, Graphics graphics, string left, string middle, string right,
            float lineHeight)
        {
            this.DrawLeft(graphics, startHeight, left);
            DrawCenter(graphics, startHeight, middle);
            DrawRight(graphics, startHeight, right);
            graphics.DrawLine(Pens.Black, 0, lineHeight, pageWidth, lineHeight);
        }

        private void DrawRight(Graphics graphics, float startHeight, string right)
        {
            // The layout rectangle spans the full page width, so far alignment puts the text
            // against the right edge; its height is pageHeight counted from startHeight.
            graphics.DrawString(right, this.headerFooterFont, Page.textBrush,
                new RectangleF(0, startHeight, this.pageWidth, this.pageHeight), this.rightFontFormat);
        }

        private void DrawRight(Graphics graphics, float startHeight, Image right)
        {
            // The right-hand image ends at the page's right edge: with pageWidth 800, its square
            // spans x 750 to 800.
            graphics.DrawImage(right, new RectangleF(this.pageWidth - logoHeight, startHeight, logoHeight, logoHeight));
            // The image is disposed right after drawing, so the same Image instance can be drawn
            // only once.
            right.Dispose();
        }

        private void DrawCenter(Graphics graphics, float startHeight, Image right)
        {
            // Integer division centres the square: with pageWidth 800, x = 400 − 25 = 375.
            graphics.DrawImage(right,
                new RectangleF(this.pageWidth/2 - (logoHeight/2), startHeight, logoHeight, logoHeight));
            right.Dispose();
        }


        private static void DrawLeft(Graphics graphics, float startHeight, Image right)
        {
            graphics.DrawImage(right, new RectangleF(0, startHeight, logoHeight, logoHeight));
            right.Dispose();
        }

        private void DrawCenter(Graphics graphics, float startHeight, string middle)
        {
            graphics.DrawString(middle, this.headerFooterFont, Page.textBrush,
                new RectangleF(0, startHeight, this.pageWidth, this.pageHeight), this.centreFontFormat);
        }

        private void DrawLeft(Graphics graphics, float startHeight, string left)
        {
            // Left text is drawn at a point with no format or rectangle, so it starts at x 0 and
            // is not wrapped.
            graphics.DrawString(left, this.headerFooterFont, Page.textBrush, 0, startHeight);
        }

        private static int GetHeaderHeight()
        {
            return padding * 2;
        }

        private static int GetFooterHeight()
        {
            return (padding * 2);
        }

        public int CalculateHeaderHeight()
        {
            // With a logo, the height is the fixed 50 rather than 2 × padding, whichever of the
            // two is larger.
            if (!this.headerBuilder.HeaderHasImage)
            {
                return GetHeaderHeight();
            }

            return GetHeaderHightWithLogo();
        }

        private static int GetHeaderHightWithLogo()
        {
            return logoHeight;
        }

        public int CalculateFooterHeight()
        {
            return GetFooterHeight();
        }

        public void BuildHeader(Graphics graphics, string pageTitle, string projectName, int pageNumber,
            int numberOfPages)
        {
            this.headerBuilder.BuildHeader(graphics, this, pageTitle, projectName, pageNumber, numberOfPages);
        }
    }
}
