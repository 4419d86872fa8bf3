/*
 * Models a Modbus serial line bus in the machine layout. The constructor creates the two fixed
 * serial ports. After that, every device joined to the bus adds its guid to ConnectedObjectsGuids
 * and gets a port of its own in VirtualConnectionPorts, named with a prefix plus the device guid.
 * Removal looks up that name to find the port again. Whether the manager is master is read each
 * time from the "Address" sub-element of its Modbus configuration parameter, which is found
 * through the interface names of the implicit connectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Modbus serial line manager. It is the bus of its line when it is the master, which its
    /// Modbus configuration parameter marks with the address 0; as a slave it is a device on
    /// another master's line.
    /// </summary>
    public class ModbusManagerDeviceModel : GenericBusMangerDeviceModel
    {
        /// <summary>
        /// Name of the sub-element of the Modbus configuration parameter that holds the address.
        /// </summary>
        private const string ADDRESS_SUBELEMENT = "Address";

        /// <summary>
        /// The match is exact string equality, so only the text "0" makes the manager master; "00"
        /// or " 0" do not.
        /// </summary>
        private const string MASTER_ADDRESS = "0";

        /// <summary>
        /// The default cap of 247 equals the count of Modbus slave addresses, 1 to 247; the
        /// MaxBusObjects setter can replace it with any value.
        /// </summary>
        private int maxBusObjects = 247;

        /// <summary>
        /// connectionPortToDevice and freePort are inherited fields, and this constructor sets both
        /// of them.
        /// </summary>
        public ModbusManagerDeviceModel(IDevice device, IConnectionPort connectionPort)
            : base(device)
        {
            // Index 1 is the port toward the device, index 2 the free port; ports of connected
            // devices follow.
            var connector = new VirtualConnector(this, 1) { Name = PORT_TO_DEVICE_NAME };
            connectionPortToDevice = new SerialConnectionPort(connector) { TooltipText = PORT_TO_DEVICE_NAME };
            // Both fixed ports are added here, so AddPortToConnectedDevice has connector IDs to
            // take the Max of; Max throws on an empty sequence.
            VirtualConnectionPorts.Add(connectionPortToDevice);

            var freeBusConnector = new VirtualConnector(this, 2) { Name = FREE_PORT_NAME };
            freePort = new SerialConnectionPort(freeBusConnector) { TooltipText = FREE_PORT_NAME };
            // The free port stays in the port list as well, and FreePort returns this same
            // instance.
            VirtualConnectionPorts.Add(freePort);
        }

        /// <summary>
        /// True when the manager's Modbus address is 0, the master's address.
        /// </summary>
        public virtual bool IsMaster
        {
            get
            {
                IParameterValueObject address = AddressParameter;
                // With no configuration parameter or no address sub-element, the address is null
                // and the manager counts as a slave.
                return address != null && MASTER_ADDRESS.Equals(address.Value);
            }
        }

        public override int MaxBusObjects
        {
            get { return maxBusObjects; }
            set { maxBusObjects = value; }
        }

        public override DeviceTypes BusType
        {
            // ModbusMasterDeviceModel overrides this to report Modbus_Master instead.
            get { return DeviceTypes.Modbus_Manager; }
        }

        public override IConnectionPort FreePort
        {
            get { return freePort; }
        }

        public override Color PortColor
        {
            get { return NetworkColorCoding.SerialLineColor; }
        }

        public override Brush PortColorBrush
        {
            get { return NetworkColorCoding.SerialLineColorBrush; }
        }

        public override ICollection<IParameterElement> AddressParameters
        {
            get
            {
                // The list holds the whole configuration element, not just its address. It has one
                // entry when the parameter exists and is empty otherwise.
                var elements = new List<IParameterElement>();
                IParameterElement element = ModbusConfiguration;
                if (element != null)
                {
                    elements.Add(element);
                }
                return elements;
            }
        }

        public override IParameterValueObject AddressParameter
        {
            get
            {
                IParameterElement configuration = ModbusConfiguration;
                if (configuration == null || configuration.SubElements == null)
                {
                    return null;
                }
                // The sub-element is matched on Identifier or Name, case-sensitively; the first
                // match wins.
                return configuration.SubElements.FirstOrDefault(
                    element => ADDRESS_SUBELEMENT.Equals(element.Identifier) || ADDRESS_SUBELEMENT.Equals(element.Name));
            }
        }

        private IParameterElement ModbusConfiguration
        {
            get
            {
                // The lookup runs again on every read, so IsMaster and AddressParameter always
                // reflect the current parameter set.
                return GetSpecificParameter(ParameterIDs.Modbus_Configuration,
                    ImplicitConnectors.Select(connector => connector.InterfaceName).ToArray());
            }
        }

        public override IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd)
        {
            // The guid is registered before its port is built; PortName later ties the two
            // together for removal.
            ConnectedObjectsGuids.Add(objectToAdd.ObjectGuid);
            IConnectionPort connectionPort = AddPortToConnectedDevice(objectToAdd.ObjectGuid);

            var connectionModel = new ConnectionModel(connectionPort, objectToAdd.VirtualConnectionPort);
            // The base handler follows this connection, so later changes to it reach the bus.
            connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
            return connectionModel;
        }

        public override IConnectionModel ConnectDeviceModelToBus(Guid deviceModelGuid, IConnectionPort devicePortToConnectWithBus)
        {
            // Null means no connection was made; the caller gets null here and when a known
            // device's earlier port is already taken.
            if (devicePortToConnectWithBus.IsAlreadyConnected)
            {
                return null;
            }

            IConnectionPort busPort;
            if (!ConnectedObjectsGuids.Contains(deviceModelGuid))
            {
                ConnectedObjectsGuids.Add(deviceModelGuid);
                busPort = AddPortToConnectedDevice(deviceModelGuid);
            }
            else
            {
                // A device already on the bus gets its earlier port back, if that one is free.
                busPort = VirtualConnectionPorts.FirstOrDefault(
                    port => port.Name.Equals(PortName(deviceModelGuid)) && !port.IsAlreadyConnected);
                // This branch is reached when a known device's earlier port is already connected
                // or was removed; no second port is created for it.
                if (busPort == null)
                {
                    return null;
                }
            }

            var connectionModel = new ConnectionModel(busPort, devicePortToConnectWithBus);
            connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
            return connectionModel;
        }

        public override void RemoveObjectFromBus(IBusDeviceModel objectToRemove)
        {
            if (ConnectedObjectsGuids.Contains(objectToRemove.ObjectGuid))
            {
                ConnectedObjectsGuids.Remove(objectToRemove.ObjectGuid);
                // Ports are looked up in VirtualDeviceConnectorPorts but removed from
                // VirtualConnectionPorts. Removal happens only when exactly one port has the name.
                List<IConnectionPort> ports = VirtualDeviceConnectorPorts
                    .Where(port => port.Name.Equals(PortName(objectToRemove.ObjectGuid))).ToList();
                if (ports.Count == 1)
                {
                    VirtualConnectionPorts.Remove(ports[0]);
                }
            }

            // Both notifications are raised even when the guid was not on the bus.
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
        }

        private static string PortName(Guid deviceGuid)
        {
            // The device port name is the PORT_TO_CONNECTEDDEVICE_NAME prefix followed by the guid
            // in its default hyphenated form.
            return String.Format("{0}{1}", PORT_TO_CONNECTEDDEVICE_NAME, deviceGuid);
        }

        private IConnectionPort AddPortToConnectedDevice(Guid deviceGuid)
        {
            // The new ID is one past the highest present. For IDs 1, 2, 3, 4, the next port gets
            // 5. After port 4 is removed, the next gets 4 again; after only port 3 is removed, it
            // gets 5.
            var connector = new VirtualConnector(this, VirtualConnectionPorts.Max(port => port.ConnectorID) + 1) { Name = PortName(deviceGuid) };
            var connectionPort = new SerialConnectionPort(connector) { TooltipText = PORT_TO_CONNECTEDDEVICE_NAME };
            VirtualConnectionPorts.Add(connectionPort);

            // Views bound to the port list and to free-port availability refresh after each added
            // port.
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
            return connectionPort;
        }
    }
}
