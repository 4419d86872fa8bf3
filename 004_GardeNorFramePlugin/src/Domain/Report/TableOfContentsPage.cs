using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    /// <summary>
    /// Holds table of contents data methods and variables for use when generating the report 
    /// </summary>
    public class TableOfContentsPage : Page
    {
        private readonly Brush brush = Brushes.Black;

        private string tableofContentsTitleText;
        private int chapterTitleWidth;
        private int pageNumberAreaWidth;
        private readonly Dictionary<string, float> titleHeights;

        /// <summary>
        /// Initializes a new instance of the TableOfContentsPage class
        /// </summary>
        /// <param name="measurementGraphics">Graphics object for measuring text size</param>
        /// <param name="pageWidth">The page width which the control will be placed on</param>
        /// <param name="pageHeight">The page height which the control will be placed on</param>
        /// <param name="headerPrinter">prints the header of the table of contents</param>
        public TableOfContentsPage(Graphics measurementGraphics, int pageWidth, int pageHeight, IHeaderPrinter headerPrinter)
           : base(measurementGraphics, pageWidth, pageHeight, headerPrinter)
        {
            this.titleHeights = new Dictionary<string, float>();
            this.InitializeAreas();
        }

        /// <summary>
        /// Gets and sets the title of the report
        /// </summary>
        public override string Title
        {
            get
            {
                return this.tableofContentsTitleText;
            }

            set
            {
                this.tableofContentsTitleText = value;
            }
        }

        /// <summary>
        /// Splits the print area up into two regions - one for the chapter titles, one for the page numbers
        /// </summary>
        private void InitializeAreas()
        {
            // Width reserved for page numbers is the measured width of this sample text in the
            // body font, and chapter titles get the rest of the page width.
            string pageNumberSample = "AA9999";
            this.pageNumberAreaWidth = Convert.ToInt32(this.graphics.MeasureString(pageNumberSample, bodyFont).Width);
            this.chapterTitleWidth = this.pageWidth - this.pageNumberAreaWidth;
        }

        /// <summary>
        /// Appends the title of the table of contents
        /// </summary>
        /// <param name="title">Page title</param>
        /// <param name="includeAsHeader">Flag to say if the table of contents title should be included as a section title</param>
        public void AppendTitle(string title, bool includeAsHeader)
        {
            this.tableofContentsTitleText = title;

            if (includeAsHeader)
            {
                this.graphics.DrawString(this.tableofContentsTitleText, titleFont, this.brush, new RectangleF(0.0F, this.consumedHeight, this.pageWidth, this.pageHeight), this.centreFontFormat);
                // The title height is measured in the title font across the full page width, as it
                // is drawn.
                this.consumedHeight += this.GetStringHeight(this.tableofContentsTitleText, titleFont, this.pageWidth) + Page.padding;
            }
        }

        /// <summary>
        /// Checks if the table of contents can append new title entry. Returns false if not
        /// </summary>
        /// <param name="title">Checks the page overflow</param>
        /// <returns>returns false if page overflow</returns>
        public bool CanAppendEntry(string title)
        {
            float chapterTitleH = this.GetStringHeight(title, bodyFont, this.chapterTitleWidth);
            return this.CanAppend(chapterTitleH);
        }

        /// <summary>
        /// AppendEntry - used to append text to the table of contents
        /// </summary>
        /// <param name="chapterTitle">Title to be appended</param>
        public void AppendEntry(string chapterTitle)
        {
            // Throws when the entry does not fit, so callers must check with CanAppendEntry first
            // and start a new page if it fails.
            if (!this.CanAppendEntry(chapterTitle))
            {
                throw new ArgumentException("Page overflow, use TableOfContentsPage.CanAppend(...) to check if the file can be appended");
            }
            else
            {
                this.graphics.DrawString(chapterTitle, bodyFont, this.brush, new RectangleF(0, this.consumedHeight, this.chapterTitleWidth, this.pageHeight));
                // Stores the top offset of each entry so its page number can be lined up later. A
                // duplicate chapter title throws from Dictionary.Add, after its text has already
                // been drawn.
                this.titleHeights.Add(chapterTitle, this.consumedHeight);
                this.consumedHeight += this.GetStringHeight(chapterTitle, bodyFont, this.chapterTitleWidth);
            }
        }

        /// <summary>
        /// Check availability of chapter title
        /// </summary>
        /// <param name="chapterTile">Chabter to check</param>
        /// <returns>returns true if chapter exists</returns>
        public bool ContainsChapterTitle(string chapterTile)
        {
            return this.titleHeights.ContainsKey(chapterTile);
        }

        /// <summary>
        /// Appending the page numbers on to the Table of contents
        /// </summary>
        /// <param name="chapterTile">Corresponding chapter title</param>
        /// <param name="pageNumber">page number to be appended</param>
        public void AppendPageNumber(string chapterTile, int pageNumber)
        {
            float leftStart = this.GetStringWidth(chapterTile, bodyFont, this.chapterTitleWidth);
            float pageNumberHeight = this.GetStringHeight(pageNumber.ToString(), bodyFont, this.chapterTitleWidth);
            float Top = this.titleHeights[chapterTile] + this.GetStringHeight(chapterTile, bodyFont, this.chapterTitleWidth) - pageNumberHeight;

            float height = Top + pageNumberHeight - (bodyFont.Size / 2.0F);
            float rightEnd = this.chapterTitleWidth + (this.pageNumberAreaWidth - this.GetStringWidth(pageNumber.ToString(), bodyFont, this.chapterTitleWidth));

            this.graphics.DrawString(pageNumber.ToString(), bodyFont, this.brush, new RectangleF(this.chapterTitleWidth, Top, this.pageNumberAreaWidth, this.pageHeight), this.rightFontFormat);
            this.graphics.SmoothingMode = SmoothingMode.HighQuality;

            // The pen is created on every call and disposed after drawing.
            using (Pen drawingPen = new Pen(Color.Black, 1.0f))
            {
                float[] dashValues = new float[2] { 1, 5 };
                drawingPen.DashPattern = dashValues;
                this.graphics.DrawLine(drawingPen, new PointF(leftStart, height), new PointF(rightEnd, height));
            }
        }
    }
}
