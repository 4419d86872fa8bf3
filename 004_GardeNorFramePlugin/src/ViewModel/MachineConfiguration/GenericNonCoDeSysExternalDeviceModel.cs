using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Model for a generic non CoDeSys Device.
    /// </summary>
    public class GenericNonCoDeSysExternalDeviceModel : DeviceModel, INonCoDeSysDeviceModel
    {
        /// <summary>
        /// The virtual connection port.
        /// </summary> 
        private readonly VirtualGenericConnectionPort virtualConnectionPort;
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericNonCoDeSysExternalDeviceModel"/> class.
        /// </summary>
        /// <param name="device">The device interface.</param>
        public GenericNonCoDeSysExternalDeviceModel(IDevice device)
            : base(device)
        {
            Loc locName = new Loc("Configuration:GenericPort_NameAndTooltip_txt");

            // Only one virtual Connection Port
            VirtualConnector virtualConnector = new VirtualConnector(this, 1) { Name = locName.Text };
            virtualConnectionPort = new VirtualGenericConnectionPort(virtualConnector) { TooltipText = locName.Text };
            VirtualConnectionPorts.Add(virtualConnectionPort);
        }

        #endregion

        #region Properties

        public IConnectionPort VirtualConnectionPort
        {
            get
            {
                return virtualConnectionPort;
            }
        }

        #endregion
    }
}
