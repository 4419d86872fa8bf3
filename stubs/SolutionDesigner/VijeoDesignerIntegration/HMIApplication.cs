// Stand-in for the HMI designer program's API: that program is not to be had here.
using System.IO;
using System.Net;

namespace JaldeMex.M_SolutionDesigner.VijeoDesignerIntegration
{
    /// <summary>
    /// A plain HMI application: its only report is an HTML page with the application's name.
    /// </summary>
    public class HMIApplication : IHMIApplicationObject, IHMIApplicationReporting
    {
        public HMIApplication(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void GenerateAllReports(string directory)
        {
            string name = WebUtility.HtmlEncode(Name);
            File.WriteAllText(Path.Combine(directory, "Application.html"),
                              "<html><head><title>" + name + "</title></head><body><h1>" + name + "</h1></body></html>");
        }
    }
}
