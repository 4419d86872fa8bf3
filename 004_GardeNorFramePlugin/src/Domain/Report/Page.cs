/*
 * Records a report page into a metafile through a Graphics obtained from that metafile. Text is
 * measured and used height is tracked against the page height minus the header and footer. The
 * header printer supplies the header and footer heights and draws both onto the same recording
 * surface. Draw ends the recording and paints the finished metafile at the surface origin, so all
 * building must happen before it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class Page : IPage, IDisposable
    {
        protected readonly Graphics measurementGraphics;
        protected readonly Graphics graphics;
        protected readonly Metafile metafile;

        public static readonly Font bodyFont = new Font("Arial", 14);
        /// <summary>
        /// The gap left under the header equals one line of the body font.
        /// </summary>
        public static readonly int padding = bodyFont.Height;
        protected static readonly Font titleFont = new Font("Arial", 14, FontStyle.Bold);

        public static readonly System.Drawing.Brush textBrush = Brushes.Black;
        protected readonly StringFormat centreFontFormat = new StringFormat { Alignment = StringAlignment.Center };
        protected readonly StringFormat rightFontFormat = new StringFormat { Alignment = StringAlignment.Far };

        protected int pageWidth;
        protected int pageHeight;
        protected float consumedHeight;

        private readonly IHeaderPrinter headerPrinter;
        private string title;

        public Page(Graphics measurementGraphics, int pageWidth, int pageHeight, IHeaderPrinter headerPrinter)
        {
            this.measurementGraphics = measurementGraphics;
            this.pageWidth = pageWidth;
            this.pageHeight = pageHeight;
            this.headerPrinter = headerPrinter;

            // The metafile is created against the measurement surface, and all later drawing and
            // measuring go to the metafile's own Graphics.
            this.metafile = MetafileFactory.CreateMetafile(this.measurementGraphics);
            graphics = metafile.GetGraphics();

            // Allow for header
            this.consumedHeight = headerPrinter.CalculateHeaderHeight();
            // Content starts below the header plus one padding line.
            this.consumedHeight += padding;
        }

        public void BuildHeader(string projectName, int pageNumber, int numberOfPages)
        {
            headerPrinter.BuildHeader(graphics, Title, projectName, pageNumber, numberOfPages);
        }

        public void BuildFooter(string projectName, int pageNumber, int numberOfPages)
        {
            headerPrinter.BuildFooter(graphics, Title, projectName, pageNumber, numberOfPages);
        }

        public virtual string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public void Draw(Graphics g)
        {
            // Disposing the recording Graphics closes the metafile so it can be drawn, and no
            // drawing is possible after this call.
            graphics.Dispose();

            g.DrawImage(metafile, 0, 0);
        }

        /// <summary>
        /// Unlike the overload above, this footer uses the caller's three strings instead of the
        /// title and page numbers.
        /// </summary>
        public virtual void BuildFooter(string left, string middle, string right)
        {
            headerPrinter.BuildFooter(graphics, left, middle, right);
        }

        protected float GetStringHeight(string text, Font textFont, int width)
        {
            SizeF textSize = GetStringSize(text, textFont, width);
            return textSize.Height;
        }

        protected float GetStringWidth(string text, Font textFont, int width)
        {
            SizeF textSize = GetStringSize(text, textFont, width);
            return textSize.Width;
        }

        protected SizeF GetStringSize(string text, Font textFont, int width)
        {
            // The width limit makes the text wrap, so the height counts every wrapped line.
            SizeF textSize = graphics.MeasureString(text, textFont, width);
            return textSize;
        }

        protected bool CanAppend(float height)
        {
            // A height equal to what remains still fits.
            return height <= RemainingHeight;
        }

        public float RemainingHeight
        {
            get
            {
                var remainingHeight = this.pageHeight - this.consumedHeight - this.headerPrinter.CalculateFooterHeight();
                // For example, a page height of 1000, 120 used and a 50 footer leave 830. If 980
                // is used, the result of -30 is clamped to 0.
                return remainingHeight > 0 ? remainingHeight : 0;
            }
        }

        public void Dispose()
        {
            this.graphics.Dispose();
            this.metafile.Dispose();
        }
    }
}
