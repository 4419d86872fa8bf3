/*
 * Models a Profibus bus that exists only in the machine layout and carries no address parameters
 * of its own. The constructor adds the port toward the owning device and the free port. Each join,
 * through AddObjectToBus or ConnectDeviceModelToBus, goes through AddPortToConnectedDevice. That
 * method registers a guid and adds a port named with PORT_TO_CONNECTEDDEVICE_NAME plus that guid,
 * with the next free connector ID. RemoveObjectFromBus builds the same name to find the port
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Profibus bus drawn in the machine layout only: it gives each connected device a port of its
    /// own; the addresses stay with the devices.
    /// </summary>
    public class ProfibusManagerDeviceModel : GenericBusMangerDeviceModel, INonCoDeSysDeviceModel, IDeviceModelWithOneExplicitVirtualConnectionPort
    {
        /// <summary>
        /// The default cap on bus objects; the MaxBusObjects setter accepts any value without a
        /// check.
        /// </summary>
        private int maxBusObjects = 126;

        public ProfibusManagerDeviceModel(IDevice device)
            : base(device)
        {
            // Index 1 is the port toward the owning device, index 2 the free port.
            IExplicitAndImplicitConnector connectorToDevice = new VirtualConnector(this, 1) { Name = PORT_TO_DEVICE_NAME };
            connectionPortToDevice = new ProfibusConnectionPort(connectorToDevice) { TooltipText = PORT_TO_DEVICE_NAME };
            VirtualConnectionPorts.Add(connectionPortToDevice);

            IExplicitAndImplicitConnector freeConnector = new VirtualConnector(this, 2) { Name = FREE_PORT_NAME };
            // Only the free port is built with the bus model itself as a second argument.
            freePort = new ProfibusConnectionPort(freeConnector, this) { TooltipText = FREE_PORT_NAME };
            VirtualConnectionPorts.Add(freePort);
        }

        public override IConnectionPort FreePort
        {
            get { return freePort; }
        }

        public override int MaxBusObjects
        {
            get { return maxBusObjects; }
            set { maxBusObjects = value; }
        }

        public override DeviceTypes BusType
        {
            get { return DeviceTypes.NonCoDeSys_Profibus_Bus_Device; }
        }

        public override Color PortColor
        {
            get { return NetworkColorCoding.ProfibusColor; }
        }

        public override Brush PortColorBrush
        {
            get { return NetworkColorCoding.ProfibusColorBrush; }
        }

        public override ICollection<IParameterElement> AddressParameters
        {
            // A new empty collection is returned on each read, because the addresses are kept on
            // the devices.
            get { return new Collection<IParameterElement>(); }
        }

        public override IParameterValueObject AddressParameter
        {
            // Null tells callers that this bus has no address parameter of its own.
            get { return null; }
        }

        public override void RemoveObjectFromBus(IBusDeviceModel objectToRemove)
        {
            if (ConnectedObjectsGuids.Contains(objectToRemove.ObjectGuid))
            {
                ConnectedObjectsGuids.Remove(objectToRemove.ObjectGuid);
                List<IConnectionPort> ports = VirtualDeviceConnectorPorts
                    .Where(port => port.Name.Equals(PORT_TO_CONNECTEDDEVICE_NAME + objectToRemove.ObjectGuid)).ToList();
                if (ports.Count == 1)
                {
                    // The port is removed only when exactly one port has the name; with none or
                    // several, the list is left as it is.
                    VirtualConnectionPorts.Remove(ports[0]);
                }
            }
            // Both notifications are raised even when the guid was not registered.
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
        }

        public override IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd)
        {
            // Unlike the Modbus manager, this method neither checks for a known guid nor reuses an
            // earlier port: every call adds a new port.
            IConnectionPort busPort = AddPortToConnectedDevice(objectToAdd.ObjectGuid);
            IConnectionModel connectionModel = new ConnectionModel(busPort, objectToAdd.VirtualConnectionPort);
            connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
            return connectionModel;
        }

        public override IConnectionModel ConnectDeviceModelToBus(Guid deviceModelGuid, IConnectionPort devicePortToConnectWithBus)
        {
            // An already connected device port yields null, and no bus port is created.
            if (devicePortToConnectWithBus.IsAlreadyConnected)
            {
                return null;
            }

            // A port of a child of a modular device is registered under the device that manages it.
            IPortManager portManager = devicePortToConnectWithBus.PortManager;
            // When a port manager exists, its guid names the port; otherwise the device model's
            // guid does.
            Guid joinedGuid = portManager != null ? portManager.ObjectGuid : deviceModelGuid;

            IConnectionPort busPort = AddPortToConnectedDevice(joinedGuid);
            IConnectionModel connectionModel = new ConnectionModel(busPort, devicePortToConnectWithBus);
            connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
            return connectionModel;
        }

        public override string AddDeviceMessage()
        {
            // The result is a resource key, not display text.
            return "MachineConfiguration:Add_ObjectToBus_GenericProfibusBusMsg_txt";
        }

        private IConnectionPort AddPortToConnectedDevice(Guid deviceGuid)
        {
            ConnectedObjectsGuids.Add(deviceGuid);
            // The new connector ID is one past the highest present. With ports 1 and 2 only, the
            // first device port gets 3.
            IExplicitAndImplicitConnector connector = new VirtualConnector(this, VirtualConnectionPorts.Max(port => port.ConnectorID) + 1)
            {
                Name = PORT_TO_CONNECTEDDEVICE_NAME + deviceGuid
            };
            IConnectionPort busPort = new ProfibusConnectionPort(connector) { TooltipText = PORT_TO_CONNECTEDDEVICE_NAME };
            VirtualConnectionPorts.Add(busPort);
            // Views bound to the port list and to free-port availability refresh after each added
            // port.
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
            return busPort;
        }
    }
}
