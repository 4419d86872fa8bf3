// Stand-in for the HMI designer program's API: that program is not to be had here.
using System.IO;
using System.Net;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.StandIn;

namespace JaldeMex.M_SolutionDesigner.VijeoDesignerIntegration
{
    /// <summary>
    /// A plain HMI application, an object of the project that the host creates by its type guid
    /// (e.g. one read from a project file under an HMI device): its only report is an HTML page
    /// with the application's name, the name it has in the project.
    /// </summary>
    [TypeGuid("{953adaa8-3801-4787-b981-41f848bbb3b0}")]
    public class HMIApplication : ProjectObject, IHMIApplicationObject, IHMIApplicationReporting
    {
        public string Name
        {
            get { return MetaObject == null ? null : MetaObject.Name; }
        }

        public void GenerateAllReports(string directory)
        {
            string name = WebUtility.HtmlEncode(Name);
            File.WriteAllText(Path.Combine(directory, "Application.html"),
                              "<html><head><title>" + name + "</title></head><body><h1>" + name + "</h1></body></html>");
        }
    }
}
