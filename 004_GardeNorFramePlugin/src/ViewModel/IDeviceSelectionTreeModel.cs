/*
 * Builds the device selection tree, using flags for all vendors, adding HMI devices, and showing
 * only the newest versions.
 */
namespace GardeNor.Frame.Plugin.ViewModel
{
    public interface IDeviceSelectionTreeModel
    {
        IDeviceSelectionTreeGroupeNode GetDeviceSelectionTreeStructure(bool allVendors, bool addHMI, bool onlyNewestVersion);
    }
}
