// Stand-in for the host's API: paints one page after another; false when no page follows.
using System.Drawing;

namespace _3S.CoDeSys.Core.Printing
{
    public interface IPrintPainter
    {
        bool PrintPage(Graphics graphics, Rectangle pageRect, out int consumedHeight);
    }

    public interface IPrintPainterEx
    {
        bool PrintPage(IPrintContext context, out int consumedHeight);
    }
}
