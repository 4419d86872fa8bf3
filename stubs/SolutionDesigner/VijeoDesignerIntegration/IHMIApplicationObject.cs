// Stand-in for the HMI designer program's API: that program is not to be had here.
namespace JaldeMex.M_SolutionDesigner.VijeoDesignerIntegration
{
    /// <summary>
    /// Marks a project object as an HMI application of the HMI designer.
    /// </summary>
    public interface IHMIApplicationObject
    {
    }
}
