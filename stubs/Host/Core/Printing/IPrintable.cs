// Stand-in for the host's API: a view that can print itself through a painter.
namespace _3S.CoDeSys.Core.Printing
{
    public interface IPrintable
    {
        IPrintPainter CreatePrintPainter(long nPosition, int nLength);
    }

    public interface IPrintableEx
    {
        IPrintPainterEx CreatePrintPainter(long nPosition, int nLength);
    }
}
