/*
 * Models an Ethernet Modbus master bus with room for 127 bus objects by default. The constructor
 * creates the port to the master's own device with connector ID 1 and the free port with ID 2.
 * Every device added later gets another port whose ID is one above the highest in use and whose
 * name is PORT_TO_CONNECTEDDEVICE_NAME plus the stored GUID. AddObjectToBus and
 * ConnectDeviceModelToBus both record the GUID, add the port, raise change notifications and
 * return a ConnectionModel wired to the base class's consistency-check tracking.
 * RemoveObjectFromBus undoes the GUID and the port.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class ModbusMasterEthernetBusManagerDeviceModel : GenericBusMangerDeviceModel
    {
        /// <summary>
        /// The setter lets callers change this default; HasFreeConnectionPort compares against it.
        /// </summary>
        private int maxBusObjects = 127;

        public ModbusMasterEthernetBusManagerDeviceModel(IDevice device, IConnectionPort connectionPort)
            : base(device)
        {
            // ID 1 goes to the port to the device and ID 2 to the free port, so per-device ports
            // start at 3.
            VirtualConnector _connectorToDevice
                = new VirtualConnector(this, 1) { Name = PORT_TO_DEVICE_NAME };
            connectionPortToDevice
                = new EthernetConnectionPort(_connectorToDevice) { TooltipText = PORT_TO_DEVICE_NAME };
            VirtualConnectionPorts.Add(connectionPortToDevice);

            VirtualConnector _connecterFreePort = new VirtualConnector(this, 2) { Name = FREE_PORT_NAME };
            // Unlike the port to the device, the free port is built with this bus passed as a
            // second argument.
            freePort = new EthernetConnectionPort(_connecterFreePort, this)
                       {
                           TooltipText = new Loc(
                               "MachineConfiguration:ModbusMasterEthernet_FreePort_Tooltip_txt").Text
                       };
            VirtualConnectionPorts.Add(freePort);
        }

        /// <summary>
        ///     This is the Port that will be used when connecting a new device to this bus.
        /// </summary>
        public override IConnectionPort FreePort => freePort;

        public override int MaxBusObjects { get { return maxBusObjects; } set { maxBusObjects = value; } }

        public override DeviceTypes BusType => DeviceTypes.Modbus_Master_Ethernet;

        public override Color PortColor => NetworkColorCoding.EthernetColor;
        public override Brush PortColorBrush => NetworkColorCoding.EthernetColorBrush;

        /// <summary>
        ///     Return all IParameterElements that are attached to connection ports of type:
        ///     Common.Ethernet, Common.Ethernet_First or Common.Ethernet_Second.
        /// </summary>
        public override ICollection<IParameterElement> AddressParameters
        {
            get
            {
                List<IParameterElement> result = new List<IParameterElement>();
                // Matching is by prefix on the interface name; when nothing matches, an empty list
                // comes back, not null.
                foreach (IExplicitAndImplicitConnector port in ImplicitConnectors)
                    if (port.InterfaceName.StartsWith("Common.Ethernet"))
                    {
                        ICollection<IParameterElement> parameterElements = port.ParameterCollection;
                        foreach (IParameterElement element in parameterElements)
                            result.Add(element);
                    }
                return result;
            }
        }

        public override IParameterValueObject AddressParameter
        {
            // This bus type exposes no single address parameter, so callers always get null.
            get { return null; }
        }

        public override void RemoveObjectFromBus(IBusDeviceModel objectToRemove)
        {
            // The GUID is removed before the port lookup. The port is removed only if exactly one
            // port carries the matching name. An unknown GUID still raises both notifications.
            if (ConnectedObjectsGuids.Contains(objectToRemove.ObjectGuid))
            {
                ConnectedObjectsGuids.Remove(objectToRemove.ObjectGuid);
                var result = VirtualDeviceConnectorPorts.Select(port => port).Where(
                    port => port.Name.Equals(PORT_TO_CONNECTEDDEVICE_NAME + objectToRemove.ObjectGuid));
                if (result.Count() == 1)
                    VirtualConnectionPorts.Remove(result.First());
            }
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
        }

        public override IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd)
        {
            // There is no duplicate check here. Adding the same object twice stores its GUID twice
            // and creates a second port with the same name, after which the Count() == 1 lookups
            // match two ports.
            ConnectedObjectsGuids.Add(objectToAdd.ObjectGuid);
            // The new port takes the index after the highest one in use, e.g. 3 right after
            // construction.
            VirtualConnector toConnectedDevicePort
                = new VirtualConnector(this, VirtualConnectionPorts.Max(port => port.ConnectorID) + 1)
                  {
                      Name = PORT_TO_CONNECTEDDEVICE_NAME + objectToAdd.ObjectGuid
                  };
            // The tooltip is the generic name, without the GUID.
            EthernetConnectionPort connectorToConnectedDevicePort
                = new EthernetConnectionPort(toConnectedDevicePort)
                  {
                      TooltipText
                          = PORT_TO_CONNECTEDDEVICE_NAME
                  };
            VirtualConnectionPorts.Add(connectorToConnectedDevicePort);

            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");

            IConnectionPort deviceConnectedToBus = objectToAdd.VirtualConnectionPort;
            ConnectionModel deviceModelToBusConnection
                = new ConnectionModel(
                    connectorToConnectedDevicePort, deviceConnectedToBus);
            // Lets the base class track ConsistencyChecksDisabled on this connection.
            deviceModelToBusConnection.PropertyChanged
                += ConnectionModelToConnectedBusDevice_PropertyChanged;
            return deviceModelToBusConnection;
        }


        public override IConnectionModel ConnectDeviceModelToBus(Guid deviceModelGuid,
            IConnectionPort devicePortToConnectWithBus)
        {
            // "this" don't have the port, also there's no connection associated with "port",
            // -> create port for bus and connecion and return them.
            Guid busObjectGuid = devicePortToConnectWithBus.PortManager != null
                ? devicePortToConnectWithBus.PortManager.ObjectGuid
                : deviceModelGuid;
            // New-connection path: the device port must be free and the GUID not yet on the bus.
            // Neither MaxBusObjects nor IsBusBlocked is checked here.
            if (!devicePortToConnectWithBus.IsAlreadyConnected && !ConnectedObjectsGuids.Contains(busObjectGuid))
            {
                Guid objectGuidToAdd;

                // Handle Manager and add each Slave
                IPortManager builtInDevice = devicePortToConnectWithBus.PortManager;
                if (builtInDevice != null)
                {
                    // A Modbus manager acting as master is refused with null before anything is
                    // recorded.
                    if (builtInDevice.DeviceType == DeviceTypes.Modbus_Manager)
                    {
                        // Manager allowed only as Slave
                        if (((ModbusManagerDeviceModel)builtInDevice).IsMaster)
                            return null;
                    }
                    objectGuidToAdd = builtInDevice.ObjectGuid;
                    ConnectedObjectsGuids.Add(objectGuidToAdd);
                }
                else
                {
                    ConnectedObjectsGuids.Add(deviceModelGuid);
                    objectGuidToAdd = deviceModelGuid;
                }

                // Uses the same numbering as AddObjectToBus; the name carries the manager's GUID
                // when there is one, so later lookups by busObjectGuid find it.
                VirtualConnector toConnectedDevicePort
                    = new VirtualConnector(this, VirtualConnectionPorts.Max(port => port.ConnectorID) + 1)
                      {
                          Name = PORT_TO_CONNECTEDDEVICE_NAME
                            + objectGuidToAdd
                      };

                EthernetConnectionPort connectorToConnectedDevicePort
                    = new EthernetConnectionPort(toConnectedDevicePort)
                      {
                          TooltipText = PORT_TO_CONNECTEDDEVICE_NAME
                      };
                VirtualConnectionPorts.Add(connectorToConnectedDevicePort);

                NotifyPropertyChanged("VirtualDeviceConnectorPorts");
                NotifyPropertyChanged("HasFreeConnectionPort");

                ConnectionModel deviceModelToBusConnection
                    = new ConnectionModel(
                        connectorToConnectedDevicePort, devicePortToConnectWithBus);
                // Lets the base class track ConsistencyChecksDisabled on this connection.
                deviceModelToBusConnection.PropertyChanged
                    += ConnectionModelToConnectedBusDevice_PropertyChanged;
                return deviceModelToBusConnection;
            }
            else
            {
                // This Bus don't have free port -> Return "null"
                // If the device was already added, then Connect with first free Device Port
                if (!devicePortToConnectWithBus.IsAlreadyConnected
                    && ConnectedObjectsGuids.Contains(busObjectGuid))
                {
                    // Reconnect path: reuses the port already created for this GUID if it is not
                    // in use. It is looked up by the stored GUID, which is the manager's GUID for
                    // a port with a built-in port manager.
                    IConnectionPort freeDeviceConnectionPort
                        = VirtualConnectionPorts.Where(
                            port => port.Name.Equals(PORT_TO_CONNECTEDDEVICE_NAME + busObjectGuid))
                            .FirstOrDefault();
                    // Null is returned when no port has the name or that port is already
                    // connected.
                    if ((freeDeviceConnectionPort != null)
                        && !freeDeviceConnectionPort.IsAlreadyConnected)
                    {
                        ConnectionModel deviceModelToBusConnection = new ConnectionModel(
                            freeDeviceConnectionPort, devicePortToConnectWithBus);
                        deviceModelToBusConnection.PropertyChanged
                            += ConnectionModelToConnectedBusDevice_PropertyChanged;
                        return deviceModelToBusConnection;
                    }
                }
                // Also reached when the device port itself is already connected, whether or not
                // its GUID is on the bus.
                return null;
            }
        }
    }
}
