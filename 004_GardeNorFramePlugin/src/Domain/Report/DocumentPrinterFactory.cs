/*
 * Builds a ready-to-print report for a project. CreateDocumentPrinter gathers the print services
 * and gets an empty page-sized Document from GetDocument. A DocumentBuilder then fills that
 * document, and GetDocumentPrinter wraps the filled document in a DocumentPrinter. The order
 * matters: the document has to exist before building, and building has to finish before the
 * printer receives it.
 */
using System.Collections.Generic;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using System.Drawing.Printing;
using System;
using GardeNor.Frame.Plugin.ViewModel.Report;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class DocumentPrinterFactory
    {
        public IDocumentPrinter CreateDocumentPrinter(IProject project, PrinterSettings printerSettings, PageSettings pageSettings, IProjectInformationService projectInformationService)
        {
			List<IPrintService> services = new List<IPrintService>
			{ 
				new StandardPrintService(),
				new ExternalFilePrintService(),
				new HMIApplicationPrintService(),
				new ProjectInformationPrintService(project),
				new AuxiliaryPicturePrintService(new string[]
				{ 
					"ProjectInformationProjectPicture",
					"MachineLayoutPicture"
				})
			};

			PrintService printService = new PrintService(services);

            Document document = this.GetDocument(project, pageSettings, printerSettings);

            DocumentBuilder documentBuilder = new DocumentBuilder(printService, document, true, true, new ReportProject(project));
            // Filling the document here, before GetDocumentPrinter runs, means the printer
            // receives a document whose content is already built.
            documentBuilder.BuildDocument();

            DocumentPrinter documentPrinter = this.GetDocumentPrinter(project, pageSettings, printerSettings, document);
            return documentPrinter;
        }

        public DocumentPrinter GetDocumentPrinter(IProject project, PageSettings pageSettings, PrinterSettings printerSettings, Document document)
        {
            // The print job name is the project name, an underscore and today's date written
            // day-month-year with dashes.
            return new DocumentPrinter(document, printerSettings, pageSettings, project.Name + "_" + DateTime.Now.ToString("dd-MM-yyyy"));
        }

        public Document GetDocument(IProject project, PageSettings pageSettings, PrinterSettings printerSettings)
        {
            var auxiliaryFileHandling = new CoDeSys.AuxiliaryFileHandling();
            var reportCustomization = new ReportCustomization(project, new AuxiliaryProperties(auxiliaryFileHandling, ReportCustomizationModel.KEY_FOR_AUXILIARY_PROPERTIES), new AuxiliaryPictureService(auxiliaryFileHandling, new FileSelectorDialog()));

            HeaderBuilder headerBuilder = new HeaderBuilder(reportCustomization);

            // The printable area is the page bounds less the margins, in the hundredths of an inch
            // that PageSettings uses; for example, a height of 1100 with top and bottom margins of
            // 100 each gives 900.
            int pageHeight = pageSettings.Bounds.Height - pageSettings.Margins.Top - pageSettings.Margins.Bottom;
            int pageWidth = pageSettings.Bounds.Width - pageSettings.Margins.Left - pageSettings.Margins.Right;

            HeaderPrinter headerPrinter = new HeaderPrinter(pageWidth, pageHeight, headerBuilder);            

            return new Document(printerSettings.CreateMeasurementGraphics(pageSettings), pageWidth, pageHeight, headerPrinter);
        }
    }
}
