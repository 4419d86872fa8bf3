using GardeNor.Frame.Plugin.Domain.Configuration;
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Represents the GardeNor network manager device inside the control UI.
    /// </summary>
    public class GardeNorNetworkManagerDeviceModel : DeviceModel, IPortManager
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GardeNorNetworkManagerDeviceModel"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public GardeNorNetworkManagerDeviceModel(IDevice device)
            : base(device)
        {
        }

        #endregion
        #region IPortManager

        /// <summary>
        /// Gets the color of the port.
        /// </summary>
        public Color PortColor
        {
            get
            {
                // A network manager always shows the serial line colour; no state of the device
                // changes it.
                return NetworkColorCoding.SerialLineColor;
            }
        }

        /// <summary>
        /// Gets the port color brush.
        /// </summary>
        public Brush PortColorBrush
        {
            get
            {
                return NetworkColorCoding.SerialLineColorBrush;
            }
        }

        #endregion
    }
}
