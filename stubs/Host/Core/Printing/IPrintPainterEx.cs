// Stand-in for the host's API: what prints an editor's content, page by page.
using System.Drawing;

namespace _3S.CoDeSys.Core.Printing
{
    public interface IPrintPainterEx
    {
        /// <summary>Paints the next page into the bounds; returns whether more pages follow.</summary>
        bool PaintPage(Graphics graphics, RectangleF bounds);
    }

    public interface IPrintableEx
    {
        IPrintPainterEx CreatePrintPainter(long nPosition, int nLength);
    }
}
