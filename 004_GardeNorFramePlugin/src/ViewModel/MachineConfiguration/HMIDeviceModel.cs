/*
 * Wraps an HMI device for the machine configuration and adds a settable expansion-bus connector
 * guid that defaults to Guid.Empty; the constructor only assigns null to the port field, so
 * VirtualConnectionPort returns null.
 */
using System;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class HMIDeviceModel : DeviceModel, IDeviceModelWithOneExplicitVirtualConnectionPort, IHMIDeviceModel
    {
        private readonly VirtualGenericConnectionPort virtualConnectionPort;
        private Guid expansionBusConnectorGuid = Guid.Empty;

        public HMIDeviceModel(IDevice device)
            : base(device)
        {
            virtualConnectionPort = null;
        }

        public IConnectionPort VirtualConnectionPort
        {
            get { return virtualConnectionPort; }
        }

        public Guid ExpansionBusConnectorGuid
        {
            get { return expansionBusConnectorGuid; }
            set { expansionBusConnectorGuid = value; }
        }
    }
}
