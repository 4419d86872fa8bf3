/*
 * Device view model for an I/O scanning manager, whose ports always take the shared Ethernet
 * colour from NetworkColorCoding, both as a colour and as a brush for binding.
 */
namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    using GardeNor.Frame.Plugin.Domain;
    using System.Windows.Media;
    using GardeNor.Frame.Plugin.Domain.Configuration;

    public class IOScanningManagerDeviceModel : DeviceModel, IPortManager
    {
        public IOScanningManagerDeviceModel(IDevice device)
            : base(device)
        {
        }

        #region IPortManager Members

        public Color PortColor
        {
            get { return NetworkColorCoding.EthernetColor; }
        }

        public Brush PortColorBrush
        {
            get { return NetworkColorCoding.EthernetColorBrush; }
        }

        #endregion
    }
}
