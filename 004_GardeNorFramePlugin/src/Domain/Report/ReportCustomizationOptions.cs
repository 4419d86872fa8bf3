/*
 * Items that can be placed in a report header or footer.
 */
namespace GardeNor.Frame.Plugin.Domain.Report
{
    public enum ReportCustomizationOptions
    {
        Text1,
        Text2,
        Logo,
        ProjectName,
        PageNumber,
        Date,
        PageTitle
    }
}
