using System;
using System.Collections.Generic;
using System.Drawing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    /// <summary>
    /// A printable report made of pages; dispose it to free its graphics and images.
    /// </summary>
    public interface IDocument : IDisposable
    {
        int PageWidth { get; }
        int PageHeight { get; }

        /// <summary>
        /// Adds a chapter and returns its page; the caller does not dispose that page.
        /// </summary>
        IPage AppendContentChapter(string title, IList<Image> content);
        void AddTitlePage();
        /// <summary>
        /// Call once all chapters are appended, so that every page is listed.
        /// </summary>
        void BuildTableOfContents(string title);
        Dictionary<IPage, IList<string>> TableOfContents { get; }
        IList<IPage> Pages { get; }
        /// <summary>
        /// Graphics used to measure text before anything is drawn.
        /// </summary>
        Graphics MeasurementGraphics { get; }
        ITitlePage TitlePage { get; }

        /// <summary>
        /// The height we have to place content between header and footer, since headers/footers vary in size between pages.
        /// </summary>
        int RemainingContentHeightBetweenHeaderAndFooter { get; }

        /// <summary>
        /// Calculates the height a given title would occupy, if added as a regular page title. Given title must have/be accessible through a singleton in your implementation.
        /// You should take into occount application specific elements of the header:
        /// e.g. is there a page number? => space for X,Y (assuming total number of pages is on the same line)
        /// is there a page title? => space from title
        /// Font (size) of page titles may affect the resuls as well.
        /// </summary>
        /// <returns>The sieze occupied by the title (including paddings, margin). Not the actual width the title is printed in (text width can differ from requested size).</returns>
        float GetChapterTitleHeight(string title);
    }
}
