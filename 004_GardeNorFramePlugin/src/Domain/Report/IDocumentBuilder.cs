/*
 * Builds a report document in one call, with no arguments or result.
 */
namespace GardeNor.Frame.Plugin.Domain.Report
{
    public interface IDocumentBuilder
    {
        void BuildDocument();
    }
}
