/*
 * Prints an IDocument's pages through a PrintDocument, drawing one page per PrintPage event. The
 * constructor sets up a ReportPrintDocument and attaches printHandler. Print clears the page
 * enumerator, and printHandler then builds it lazily, draws the current page and sets HasMorePages
 * from MoveNext. A SomePages print range limits which pages are enumerated. Disposing the
 * PrintDocument detaches the handler and disposes the IDocument.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class DocumentPrinter : IDocumentPrinter
    {
        private readonly PrinterSettings settings;
        private PrintDocument printDocument;
        private IEnumerator<IPage> documentEnumerator;
        private IDocument document;

        public IDocument Document
        {
            get
            {
                return document;
            }

            private set
            {
                document = value;
            }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public DocumentPrinter( IDocument document, PrinterSettings settings, PageSettings pageSettings, string documentTitle )
        {
            this.settings = settings;
            this.Document = document;

            this.PrintDocument = new ReportPrintDocument()
            {
                PrinterSettings = settings,
                DefaultPageSettings = pageSettings,
                DocumentName = documentTitle
            };

            this.PrintDocument.PrintController = new ReportPrintController();
            this.PrintDocument.PrintPage += printHandler;
            // The Graphics origin sits at the page margins, so each page draws relative to the
            // margin corner.
            this.PrintDocument.OriginAtMargins = true;
            // Ties the IDocument's lifetime to the PrintDocument.
            this.PrintDocument.Disposed += PrintDocument_Disposed;
        }

        private void PrintDocument_Disposed( object sender, System.EventArgs e )
        {
            this.PrintDocument.PrintPage -= printHandler;
            this.Document.Dispose();
        }

        public PrintDocument PrintDocument
        {
            get
            {
                return printDocument;
            }

            private set
            {
                printDocument = value;
            }
        }

        public void Print()
        {
            // Forces the first PrintPage event to build a fresh enumerator, so every Print call
            // starts again from the first page in range.
            this.documentEnumerator = null;
            this.PrintDocument.Print();
        }

        /// <summary>
        /// handles the PrintPage event and sets up the page 
        /// depending on the chosen settings
        /// </summary>
        protected void printHandler( object sender, PrintPageEventArgs ev )
        {
            InitializeEnumerator();

            var page = this.documentEnumerator.Current;
            // A null Current leaves HasMorePages at its default of false, so the job ends.
            if( page != null )
            {
                page.Draw( ev.Graphics );

                // When MoveNext returns false, the page just drawn was the last one; otherwise the
                // next event draws the new Current.
                ev.HasMorePages = this.documentEnumerator.MoveNext();
            }
        }

        protected void InitializeEnumerator()
        {
            // A null Current also triggers a rebuild, and the MoveNext positions the new
            // enumerator on its first page.
            if( this.documentEnumerator == null || this.documentEnumerator.Current == null )
            {
                this.documentEnumerator = this.GetEnumerator();
                this.documentEnumerator.MoveNext();
            }
        }

        public IEnumerator<IPage> GetEnumerator()
        {
            var pages = this.Document.Pages;
            if( this.settings.PrintRange == PrintRange.SomePages )
            {
                // The page numbers are 1-based: FromPage 3 and ToPage 5 give Skip(2).Take(3),
                // which yields pages 3, 4 and 5.
                var enumerator = pages.Skip( settings.FromPage -1 )
                                      .Take( settings.ToPage - settings.FromPage + 1 )
                                      .GetEnumerator();
                return enumerator;
            }

            return pages.GetEnumerator();
        }
    }
}
