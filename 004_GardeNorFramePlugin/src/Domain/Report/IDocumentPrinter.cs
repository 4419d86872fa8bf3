/*
 * Prints a report document and exposes the document being printed.
 */
namespace GardeNor.Frame.Plugin.Domain.Report
{
    public interface IDocumentPrinter
    {
        void Print();

        IDocument Document { get; }
    }
}
