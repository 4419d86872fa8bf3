/*
 * Groups three ReportCustomizationOptions values, one each for the left, center and right report
 * positions, behind plain get/set properties with no checks.
 */
namespace GardeNor.Frame.Plugin.Domain.Report
{
    /// <summary>
    /// Being a struct, each assignment copies all three fields, so edits made through a copy leave
    /// the source unchanged.
    /// </summary>
    public struct ReportCustomizations
    {
        private ReportCustomizationOptions left;
        private ReportCustomizationOptions center;
        private ReportCustomizationOptions right;

        public ReportCustomizationOptions Left
        {
            get { return this.left; }
            set { this.left = value; }
        }

        public ReportCustomizationOptions Center
        {
            get { return this.center; }
            set { this.center = value; }
        }

        public ReportCustomizationOptions Right
        {
            get { return this.right; }
            set { this.right = value; }
        }
    }
}
