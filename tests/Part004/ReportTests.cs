/*
 * Drives the report classes the way the preview and the printer use them. A Document is filled
 * with a title page, content chapters made of bitmaps and a table of contents. DocumentPrinter's
 * PrintDocument is then paged through reflection, since no printer is installed. A second test
 * wires the project service's deletion event to the report-item store and checks that only the
 * deleted object's entry goes. A third opens a project file written on the spot and checks which
 * of its items the HMI print service accepts.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.StandIn;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.Domain.Report;
using Xunit;

namespace Tests.Part004
{
    /// <summary>The report document, its pages printed as the preview shows them, report items removed with their objects.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Stands in for a rendered chapter: a light-gray bitmap 700 pixels wide, matching the
        /// document width below, so only its height decides how many pages a chapter fills.
        /// </summary>
        private static Image Printout(int height)
        {
            var image = new Bitmap(700, height);
            using (Graphics g = Graphics.FromImage(image))
                g.Clear(Color.LightGray);
            return image;
        }

        /// <summary>What a print controller does with a print document (no printer is installed here): pages until none is left.</summary>
        private static int PrintPages(PrintDocument printDocument)
        {
            // OnPrintPage is protected, so it is reached by reflection; calling it raises
            // PrintPage on the printer's document as a print controller would.
            MethodInfo printPage = typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic);
            // Counting stops at 100 as well as when HasMorePages turns false, so a document that
            // never reports its end fails the count instead of hanging the test.
            int pages = 0;
            PrintPageEventArgs page;
            do
            {
                using (var sheet = new Bitmap(850, 1100))
                using (Graphics g = Graphics.FromImage(sheet))
                {
                    // Each call gets a fresh 850 x 1100 sheet whose margin rectangle is 700 x 1000
                    // at (75, 50), the same page size the Document was built with.
                    page = new PrintPageEventArgs(g, new Rectangle(75, 50, 700, 1000), new Rectangle(0, 0, 850, 1100), new PageSettings());
                    printPage.Invoke(printDocument, new object[] { page });
                    pages++;
                }
            }
            while (page.HasMorePages && pages < 100);
            return pages;
        }

        [Fact]
        public void ReportDocumentPrintsItsTitleContentsAndChapterPages()
        {
            // This Graphics only measures text while the document lays out its pages; nothing is
            // drawn on it.
            var measurement = Graphics.FromImage(new Bitmap(10, 10));
            var document = new Document(measurement, 700, 1000, new EmptyHeaderPrinter());
            document.AddTitlePage();
            // A 400-pixel chapter fits on one 1000-pixel page, while the two 700-pixel printouts
            // cannot share one (1400 > 1000); this gives the three content pages asserted below.
            document.AppendContentChapter("Controller", new[] { Printout(400) });
            document.AppendContentChapter("Task configuration", new[] { Printout(700), Printout(700) });
            document.BuildTableOfContents("Contents");
            var printer = new DocumentPrinter(document, new PrinterSettings(), new PageSettings(), "Conveyor_18-12-2026");

            int printed = PrintPages(printer.PrintDocument);

            Assert.Equal(3, document.ContentPages.Count);
            Assert.Equal(new object[] { document.TitlePage, document.TableOfContentsPages.Single() }.Concat(document.ContentPages), document.Pages);
            // Five sheets: the title page, the single table-of-contents page and the three content
            // pages, in the order Pages lists them.
            Assert.Equal(5, printed);

            // The footer's rule lies above the footer text, at the bottom of the page.
            using (var page = new Bitmap(700, 1000))
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                new HeaderPrinter(700, 1000, null).BuildFooter(g, (object)"", (object)"", (object)"");
                // Collects every row of the page's middle column that is darker than mid-gray; the
                // footer must draw something there, and all of it below row 900.
                int[] rule = Enumerable.Range(0, 1000).Where(y => page.GetPixel(350, y).R < 128).ToArray();
                Assert.NotEmpty(rule);
                Assert.All(rule, y => Assert.True(y > 900, y.ToString()));
            }
        }

        [Fact]
        public void ReportItemsOfADeletedObjectAreRemoved()
        {
            // As Runner wires it: the project service's AfterObjectDeleted removes the object's report items.
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            // Deleting an object raises AfterObjectDeleted, whose handler clears the report
            // parameters stored under that object's Guid.
            projects.AfterObjectDeleted += ProjectItemReportService.RemoveProjectReportItemsParameters;
            int project = Services.ObjectManager.CreateProject();
            Guid deleted = SystemInstances.ObjectMgr.AddObject(project, Guid.Empty, Guid.NewGuid(), new PlcLogic(), "Plc Logic", -1);
            // This Guid belongs to no object in the project; its parameters must survive the
            // deletion of another object.
            Guid kept = Guid.NewGuid();
            ProjectItemReportService.SetProjectReportItemsParameters(new ReportItemParameters { Guid = deleted, Position = 2, ToBePrinted = false });
            ProjectItemReportService.SetProjectReportItemsParameters(new ReportItemParameters { Guid = kept, Position = 3 });

            SystemInstances.ObjectMgr.RemoveObject(project, deleted);

            Assert.Null(ProjectItemReportService.GetProjectReportItemsParameters(deleted));
            Assert.Equal(3, ProjectItemReportService.GetProjectReportItemsParameters(kept).Position);
        }

        [Fact]
        public void TheHMIApplicationOfAnHMIDeviceIsAPageOfTheHMIDesignerInTheReport()
        {
            // A project whose HMI device holds an application of the HMI designer, opened as the frame opens it.
            string path = Path.Combine(FrameRoot.TempFolder(), "Panel.project");
            // Minimal project XML: one device holding one child object, so the report tree built
            // from it has exactly one device with exactly one item.
            File.WriteAllText(path, "<Project><Device name=\"HMI\" type=\"4101\" id=\"1A0 0001\" version=\"1.0.0.0\" deviceName=\"HMI\">"
                + "<Object type=\"{953adaa8-3801-4787-b981-41f848bbb3b0}\" name=\"Operator_Panel\" /></Device></Project>");
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            projects.OpenAsPrimaryProject(new FileInfo(path));
            IProjectItem device = new ReportProject(projects.PrimaryProject).Children.Single();
            IProjectItem application = device.Children.Single();
            var hmiPages = new HMIApplicationPrintService();

            Assert.Equal("Operator_Panel", application.Name);
            Assert.True(hmiPages.IsPrintable(application));
            // Only the application qualifies for the HMI pages; its parent device does not.
            Assert.False(hmiPages.IsPrintable(device));
        }
    }
}
