// Stand-in for the HMI designer program's API: that program is not to be had here.
namespace JaldeMex.M_SolutionDesigner.VijeoDesignerIntegration
{
    /// <summary>
    /// An HMI application that writes its reports as HTML files.
    /// </summary>
    public interface IHMIApplicationReporting
    {
        /// <summary>
        /// Writes every report of the application as an .html file into the folder.
        /// </summary>
        void GenerateAllReports(string directory);
    }
}
