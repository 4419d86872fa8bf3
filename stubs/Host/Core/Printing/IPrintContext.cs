// Stand-in for the host's API: the page a painter paints on.
using System.Drawing;

namespace _3S.CoDeSys.Core.Printing
{
    public enum PrintType { Print, Preview, Report }

    public interface IPrintContext
    {
        Graphics Graphics { get; }
        Rectangle ThisPageRect { get; }
        Rectangle FullPageRect { get; }
        int CurrentPage { get; }
        bool AddCaption(string caption, int relativeCaptionLevel, int startPosition, out int consumedHeight);
    }

    public interface IPrintContext2 : IPrintContext
    {
        PrintType TypeOfPrint { get; }
        void AddToGlossary(string[] glossaryEntry);
    }
}
