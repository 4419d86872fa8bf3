/*
 * Tree node for the device-selection tree that wraps one meta device and labels itself, through
 * the base class, with that device's original name.
 */
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel {
  /// <summary>
  /// Node in the DeviceSelectionTreeModel
  /// </summary>
  class DeviceSelectionTreeNode : DeviceSelectionTreeBaseNode, IDeviceSelectionTreeNode {
    private IMetaDevice _metaDevice;

    /// <summary>
    /// metaDevice must be non-null, because its name is read before the field is set.
    /// </summary>
    public DeviceSelectionTreeNode(IMetaDevice metaDevice)
      : base(metaDevice.OriginalDeviceName) {

      _metaDevice = metaDevice;
    }

    public IMetaDevice MetaDevice {
      get { return _metaDevice; }
    }
  }
}
