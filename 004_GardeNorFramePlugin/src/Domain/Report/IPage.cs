/*
 * A disposable report page with a title that builds its header and footer from page numbers and
 * draws itself onto a Graphics.
 */
using System;
using System.Drawing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public interface IPage : IDisposable
    {
        void Draw(Graphics g);
        void BuildHeader(string projectName, int pageNumber, int numberOfPages);
        void BuildFooter(string projectName, int pageNumber, int numberOfPages);

        string Title { get; }
    }
}
