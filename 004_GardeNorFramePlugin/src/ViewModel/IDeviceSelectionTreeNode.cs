/*
 * Leaf of the device selection tree, wrapping one meta device.
 */
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel
{
    public interface IDeviceSelectionTreeNode : IDeviceSelectionTreeBaseNode
    {
        IMetaDevice MetaDevice { get; }
    }
}
