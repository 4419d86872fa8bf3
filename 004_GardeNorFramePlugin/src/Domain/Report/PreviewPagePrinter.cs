/*
 * Builds a print document for page previews. It loads the stored page settings, attaches fresh
 * printer settings, and asks the factory for a report document for the project. A small blank
 * bitmap is appended as a content chapter so the document has a first page. That page gets a
 * header and footer, and then a document printer is created from the document and its
 * PrintDocument is returned.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Report;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class PreviewPagePrinter : IPreviewPagePrinter
    {
        private readonly IProject project;
        private readonly PageSettingsService pageSettingsService;

        public PreviewPagePrinter(IProject project, PageSettingsService pageSettingsService)
        {
            this.project = project;
            this.pageSettingsService = pageSettingsService;
        }

        public PrintDocument CreatePreviewPage()
        {
            DocumentPrinterFactory documentPrinterFactory = new DocumentPrinterFactory();

            PrinterSettings printerSettings = new PrinterSettings();
            PageSettings documentPageSettings = pageSettingsService.GetPageSettings();
            // The page settings and both factory calls share this one PrinterSettings instance.
            documentPageSettings.PrinterSettings = printerSettings;

            Document document = documentPrinterFactory.GetDocument(project, documentPageSettings, printerSettings);
            // Append a simple image in order to force the generation of a page
            using (Bitmap dummyImage = new Bitmap(10, 10))
            {
                document.AppendContentChapter("some title", new List<Image> { dummyImage });
                // Pages[0] exists only because the chapter above was appended; without it the
                // document has no page to index.
                IPage firstPage = document.Pages[0];
                firstPage.BuildHeader("some project", 1, 1);
                firstPage.BuildFooter("some project", 1, 1);

                // The printer is created after the header and footer are built, so the returned
                // PrintDocument covers the finished page.
                DocumentPrinter documentPrinter = documentPrinterFactory.GetDocumentPrinter(project, documentPageSettings, printerSettings, document);

                return documentPrinter.PrintDocument;
            }
        }
    }
}
