/*
 * Common base for device selection tree nodes, exposing only a name.
 */
namespace GardeNor.Frame.Plugin.ViewModel
{
    public interface IDeviceSelectionTreeBaseNode
    {
        string Name { get; }
    }
}
