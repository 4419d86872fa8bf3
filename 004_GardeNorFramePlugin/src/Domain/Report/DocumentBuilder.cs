/*
 * Builds a printable report from the project's selected items. It adds an optional title page,
 * then one numbered chapter per selected item, then an optional table of contents, and finally a
 * header and footer on every page. Items are walked in ascending Order at every level, and
 * unselected items and their subtrees are skipped. Chapter numbers nest, as in "1", "1.1" and
 * "1.1.2". Each item is rendered to images by the print service and appended as a chapter, and
 * those images are disposed straight after.
 */
namespace GardeNor.Frame.Plugin.Domain.Report
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using _3S.CoDeSys.Core.Objects;
    using GardeNor.Frame.Plugin.Domain;
    using System.Drawing;
    using GardeNor.Frame.Plugin.CoDeSys.Report;
    using GardeNor.Frame.Plugin.Localisation;
    using System.IO;

    /// <summary>
    /// One builder fills one IDocument, so BuildDocument is meant to run once per instance.
    /// </summary>
    public class DocumentBuilder : IDocumentBuilder
    {
        private readonly IPrintService printService;
        private readonly IDocument document;
        private readonly bool includeTitlePage;
        private readonly bool includeTableOfContentsPage;
        private readonly IReportProject reportProject;

        /// <summary>
        /// These localized labels are read once when the type is first used, not once per report.
        /// </summary>
        private static readonly string DATE_FIELD = new Loc(@"Report:Date_Field").Text;
        private static readonly string PROFILE_FIELD = new Loc(@"Report:Profile_Field").Text;
        private static readonly string FILE_FIELD = new Loc(@"Report:File_Field").Text;
        /// <summary>
        /// The pattern receives the project name as its only format argument.
        /// </summary>
        private static readonly string TITLE_PAGE_TILE_PATTERN = new Loc(@"Report:Title_Page_Tile_Pattern").Text;
        private static readonly string TABLE_OF_CONTENTS_TITLE = new Loc(@"Report:Table_Of_Contents_Pattern").Text;

        public DocumentBuilder(IPrintService printService, IDocument document, bool includeTitlePage, bool includeTableOfContentsPage, IReportProject reportProject)
        {
            this.printService = printService;
            this.document = document;
            this.includeTitlePage = includeTitlePage;
            this.includeTableOfContentsPage = includeTableOfContentsPage;
            this.reportProject = reportProject;
        }

        public void BuildDocument()
        {
            if (includeTitlePage)
                BuildTitlePage();

            BuildBody();

            // The contents page is built after the body, so the document already holds every
            // chapter when it is built.
            if (includeTableOfContentsPage)
                BuildTableOfContents();

            // This runs last so that pages.Count includes the title and contents pages. For
            // example, with 5 pages the third one gets "3 of 5".
            BuildHeaderAndFooter();
        }

        private void BuildHeaderAndFooter()
        {
            IList<IPage> pages = document.Pages;
            for (int i = 0; i < pages.Count; i++)
            {
                IPage page = pages[i];
                page.BuildFooter(reportProject.Project.Name, i + 1, pages.Count);
                page.BuildHeader(reportProject.Project.Name, i + 1, pages.Count);
            }
        }

        private void BuildTitlePage()
        {
            IDictionary<string, string> metadataItems = new Dictionary<string, string>
                                                        {
                                                            { DATE_FIELD,  DateTime.Now.ToLongDateString()},
                                                            { PROFILE_FIELD,  reportProject.Project.ProfileName},
                                                            { FILE_FIELD, reportProject.Project.Path}                                                            
                                                        };


            document.AddTitlePage();
            document.TitlePage.AppendTitle(string.Format(TITLE_PAGE_TILE_PATTERN, reportProject.Project.Name));
            document.TitlePage.AppendMetaData(metadataItems);
        }

        private void BuildTableOfContents()
        {
            document.BuildTableOfContents(TABLE_OF_CONTENTS_TITLE);
        }

        private void BuildBody()
        {
            // The counter is incremented before use, so top-level chapters start at 1. Skipped
            // items use up no number.
            int chapterNumber = 0;

            IOrderedEnumerable<IProjectItem> orderedByOrder =
                reportProject.Children
                                    .Where(item => item.Selected)
                                    .OrderBy(item => item.Order);
            foreach (IProjectItem item in orderedByOrder)
            {
                chapterNumber++;
                ProcessProjectItem(item, document, chapterNumber.ToString());
            }
        }

        private void ProcessProjectItem(IProjectItem parentItem, IDocument doc, string parentChapterNumber)
        {
            string chapterTitle = parentChapterNumber + " " + parentItem.Name;

            // The space left on the current page is the height limit, and the title height is the
            // first-page offset. Together they let the first image share a page with the chapter
            // title.
            int remainingTitelHeight = doc.RemainingContentHeightBetweenHeaderAndFooter;

            IList<Image> images = printService.PrintToImage(parentItem, doc.PageWidth, remainingTitelHeight, doc.MeasurementGraphics, doc.GetChapterTitleHeight(chapterTitle));

            // The images are disposed even if appending fails, so the document must have used them
            // by the time AppendContentChapter returns.
            try
            {
                doc.AppendContentChapter(chapterTitle, images);
            }
            finally
            {
                images.ToList().ForEach(image => image.Dispose());
            }

            // The index counts only selected children, after ordering. Parent "2" with two
            // selected children gives "2.1" and "2.2", and recursion extends that to "2.1.1".
            int index = 1;
            IOrderedEnumerable<IProjectItem> orderedByOrder =
                parentItem.Children
                                    .Where(item => item.Selected)
                                    .OrderBy(item => item.Order);
            foreach (IProjectItem item in orderedByOrder)
            {
                ProcessProjectItem(item, doc, parentChapterNumber + "." + index++);
            }
        }
    }
}
