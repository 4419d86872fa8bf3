/*
 * Builds a paginated report from an optional title page, table-of-contents pages and content
 * pages, all sized to the same page dimensions and sharing one measurement Graphics.
 * AppendContentChapter adds chapters and records each chapter title against the page it starts on.
 * BuildTableOfContents must run after all chapters and after AddTitlePage, because it lays out the
 * ToC pages and then numbers entries with the title page and ToC pages counted ahead of the
 * content. Pages merges everything in print order, and Dispose disposes every page and then the
 * measurement Graphics.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Linq;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class Document : IDocument
    {
        private readonly int pageWidth;
        private readonly int pageHeight;
        private readonly IHeaderPrinter headerPrinter;

        public Graphics MeasurementGraphics { get; private set; }

        public Document(Graphics measurementGraphics, int pageWidth, int pageHeight, IHeaderPrinter headerPrinter)
        {
            this.MeasurementGraphics = measurementGraphics;
            this.pageWidth = pageWidth;
            this.pageHeight = pageHeight;
            this.TableOfContentsPages = new List<TableOfContentsPage>();
            this.TableOfContents = new Dictionary<IPage, IList<string>>();
            this.ContentPages = new List<ContentPage>();
            this.headerPrinter = headerPrinter;
        }

        public Dictionary<IPage, IList<string>> TableOfContents { get; private set; }

        public int PageWidth
        {
            get { return this.pageWidth; }
        }

        public int PageHeight
        {
            get { return this.pageHeight; }
        }

        public IList<IPage> Pages
        {
            get { return this.MergePages(); }
        }

        public List<TableOfContentsPage> TableOfContentsPages { get; private set; }

        public List<ContentPage> ContentPages { get; private set; }

        public ITitlePage TitlePage { get; private set; }

        public int RemainingContentHeightBetweenHeaderAndFooter
        {
            get
            {
                // Height left for content between header and footer, e.g. page height 1000 with a
                // 80 header and a 40 footer gives 880.
                return this.PageHeight - this.headerPrinter.CalculateHeaderHeight() - this.headerPrinter.CalculateFooterHeight();
            }
        }

        public void BuildTableOfContents(string pageTitle)
        {
            // Titles are laid out first because the number of ToC pages is only known afterwards,
            // and that count shifts every content page number.
            this.BuildTableOfContentsChapterTitles(pageTitle);
            this.BuildTableOfContentsPageNumbers();
        }

        private void BuildTableOfContentsPageNumbers()
        {
            // Offset before the first content page: with 2 ToC pages and a title page this is 3,
            // so the content page at index 0 is numbered 3 + 0 + 1 = 4.
            int tocPageCount = this.TableOfContentsPages.Count;

            if (this.TitlePage != null) // there is no ToC if titlePage is empty
                tocPageCount++;

            foreach (var pair in this.TableOfContents)
            {
                foreach (var chapterTitle in pair.Value)
                {
                    foreach (var tocPage in this.TableOfContentsPages)
                    {
                        if (tocPage.ContainsChapterTitle(chapterTitle))
                        {
                            // The key is cast back to ContentPage for IndexOf; keys are added only
                            // by AppendContentChapter, which always passes a ContentPage.
                            tocPage.AppendPageNumber(chapterTitle, tocPageCount + this.ContentPages.IndexOf(pair.Key as ContentPage) + 1);
                        }
                    }
                }
            }
        }

        private void BuildTableOfContentsChapterTitles(string pageTitle)
        {
            foreach (var pair in this.TableOfContents)
            {
                foreach (var chapterTitle in pair.Value)
                {
                    this.AppendTableOfContentsEntryTitle(chapterTitle, pageTitle);
                }
            }
        }

        private void AppendTableOfContentsEntryTitle(string chapterTitle, string pageTitle)
        {
            TableOfContentsPage currentTocPage;
            bool isFirstTocPage;

            // A new ToC page is started when none exists yet or the last one cannot fit the entry;
            // each new page receives the page title, flagged as first only for the very first ToC
            // page.
            if (this.TableOfContentsPages.Count == 0 || !this.TableOfContentsPages.Last().CanAppendEntry(chapterTitle))
            {
                currentTocPage = new TableOfContentsPage(this.MeasurementGraphics, this.pageWidth, this.pageHeight, this.headerPrinter);
                this.TableOfContentsPages.Add(currentTocPage);
                isFirstTocPage = (this.TableOfContentsPages.Count == 1);

                currentTocPage.AppendTitle(pageTitle, isFirstTocPage);
            }

            TableOfContentsPage tocPage = this.TableOfContentsPages.Last();
            tocPage.AppendEntry(chapterTitle);
        }

        public IPage AppendContentChapter(string title, IList<Image> content)
        {
            Contract.Requires(title != null && content.Count > 0);

            IPage firstPage = null;

            foreach (var element in content)
            {
                if (element == content.First()) // chapter title and first page element
                {
                    // The first image shares a page with the chapter heading, reusing the last
                    // content page when both still fit and otherwise starting a new page.
                    if (this.ContentPages.Count == 0 || !this.ContentPages.Last().CanAppend(title, element))
                    {
                        this.ContentPages.Add(new ContentPage(this.MeasurementGraphics, this.pageWidth, this.pageHeight, this.headerPrinter));
                    }

                    ContentPage page = this.ContentPages.Last();
                    // The chapter is registered in the ToC against the page where its heading
                    // appears, which is also the page returned.
                    this.AddToTableOfContents(title, page);
                    firstPage = page;

                    page.Append(title, element);
                }
                else // element is not the first element of the chapter, therefore we cannot pass in the title
                {
                    // Each later image of the chapter always gets a fresh page; the title is set
                    // on the page's Title property but not passed to Append as a heading.
                    ContentPage page = new ContentPage(this.MeasurementGraphics, this.pageWidth, this.pageHeight, this.headerPrinter) { Title = title };
                    this.ContentPages.Add(page);
                    page.Append(null, element);
                }
            }

            return firstPage;
        }

        public void AddTitlePage()
        {
            // The title page gets an EmptyHeaderPrinter instead of the document's header printer;
            // calling this again replaces the earlier title page.
            this.TitlePage = new TitlePage(this.MeasurementGraphics, this.pageWidth, this.pageHeight, new EmptyHeaderPrinter());
        }

        private void AddToTableOfContents(string title, IPage page)
        {
            // One page can begin several chapters, so each page maps to a list of titles in the
            // order they were appended.
            if (!this.TableOfContents.ContainsKey(page))
                this.TableOfContents.Add(page, new List<string>());

            this.TableOfContents[page].Add(title);
        }

        private IList<IPage> MergePages()
        {
            List<IPage> pages = new List<IPage>();

            // Print order is title page, then ToC pages, then content pages, matching the offset
            // used when numbering ToC entries.
            if (this.TitlePage != null) // title page is not added if all fields are empty
                pages.Add(this.TitlePage as IPage);

            pages.AddRange(this.TableOfContentsPages.ToArray());
            pages.AddRange(this.ContentPages.ToArray());

            return pages;
        }

        public float GetChapterTitleHeight(string title)
        {
            // Measures with the shared Graphics and the full page width, the same way ContentPage
            // measures its own headings.
            return ContentPage.CalculateTitleHeight(this.MeasurementGraphics, title, this.pageWidth);
        }

        public void Dispose()
        {
            // Pages builds a fresh merged list, so title, ToC and content pages are all disposed;
            // the Graphics goes last and the document cannot measure afterwards.
            foreach (var page in this.Pages)
            {
                page.Dispose();
            }

            this.MeasurementGraphics.Dispose();
        }
    }
}
