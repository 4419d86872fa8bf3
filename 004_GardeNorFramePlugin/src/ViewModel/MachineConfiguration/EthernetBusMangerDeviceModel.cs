using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.CoDeSys;
using System.Collections.ObjectModel;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Model to wrap an "Generic Ethernet" Bustype
    /// </summary>
    public class EthernetBusMangerDeviceModel : GenericBusMangerDeviceModel, INonCoDeSysDeviceModel, IDeviceModelWithOneExplicitVirtualConnectionPort
    {
        #region Fields

        /// <summary>
        /// Default bus object limit; callers may overwrite it through MaxBusObjects.
        /// </summary>
        private int maxBusObjects = 127;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        public EthernetBusMangerDeviceModel(IDevice device)
            : base(device)
        {
            // Connector indices 1 and 2 are taken by the fixed ports; ports for connected devices
            // get Count + 1.
            IExplicitAndImplicitConnector connectorToDevice = new VirtualConnector(this, 1)
            {
                Name = PORT_TO_DEVICE_NAME
            };
            connectionPortToDevice = new EthernetConnectionPort(connectorToDevice)
            {
                TooltipText = PORT_TO_DEVICE_NAME
            };
            // The port toward the owning device starts as connected, so it is never offered as a
            // free port.
            connectionPortToDevice.IsAlreadyConnected = true;
            VirtualConnectionPorts.Add(connectionPortToDevice);

            IExplicitAndImplicitConnector connectorToConnectedDevice = new VirtualConnector(this, 2)
            {
                Name = FREE_PORT_NAME
            };
            // Only the free port gets this model as its port manager.
            freePort = new EthernetConnectionPort(connectorToConnectedDevice, this)
            {
                TooltipText = new Loc("MachineConfiguration:EthernetBusManager_FreePort_Tooltip_txt").Text
            };
            VirtualConnectionPorts.Add(freePort);
        }

        #endregion Constructors

        #region IPortManager

        /// <summary>
        /// Gets the free port.
        /// </summary>
        public override IConnectionPort FreePort
        {
            get { return freePort; }
        }

        /// <summary>
        /// Gets a value indicating whether bus allows to directly add devices
        /// For fieldbus-masters : false;
        /// For bus slaves : true
        /// </summary>
        public override bool AllowToDirectlyAddDevices
        {
            get
            {
                return false;
            }
        }

        #endregion IPortManager

        #region IBusMangerDevice Members

        /// <summary>
        /// Gets or sets maximal allowed bus objects for this bus
        /// </summary>
        public override int MaxBusObjects
        {
            get
            {
                return maxBusObjects;
            }
            set
            {
                maxBusObjects = value;
            }
        }

        /// <summary>
        /// Gets the type of the Bus
        /// </summary>
        public override DeviceTypes BusType
        {
            get { return DeviceTypes.NonCoDeSys_EthernetBus_Device; }
        }

        /// <summary>
        /// Gets the color of an device port for this bus
        /// </summary>
        /// <value>The color a port of the device should have.</value>
        public override Color PortColor
        { 
            get { return NetworkColorCoding.EthernetColor; }
        }

        /// <summary>
        /// Gets the color of an device port for this bus
        /// </summary>
        /// <value>The color a port of the device should have.</value>
        public override System.Windows.Media.Brush PortColorBrush
        {
            get { return NetworkColorCoding.EthernetColorBrush; }
        }

        /// <summary>
        /// Gets the device address parameters
        /// </summary>
        public override ICollection<IParameterElement> AddressParameters
        {
            get { return new Collection<IParameterElement>(); }
        }

        /// <summary>
        /// Gets the Address parameter, null for this type
        /// </summary>
        public override IParameterValueObject AddressParameter
        {
            get { return null; }
        }
        
        /// <summary>
        /// Remove Object from bus
        /// </summary>
        /// <param name="objectToRemove"></param>
        public override void RemoveObjectFromBus(IBusDeviceModel objectToRemove)
        {
            // Unknown objects are ignored, but change notifications are still raised.
            if (ConnectedObjectsGuids.Contains(objectToRemove.ObjectGuid))
            {
                ConnectedObjectsGuids.Remove(objectToRemove.ObjectGuid);
                IEnumerable<IConnectionPort> allVirtualPorts = from port in VirtualDeviceConnectorPorts select port;
                // Connected ports are found by name, PORT_TO_CONNECTEDDEVICE_NAME + guid, so the
                // name must stay unique per object.
                IEnumerable<IConnectionPort> connectedPorts = from port in allVirtualPorts where port.Name.Equals(PORT_TO_CONNECTEDDEVICE_NAME + objectToRemove.ObjectGuid) select port;
                // A port is removed only when exactly one matches; with none or duplicates the
                // ports are left alone.
                if (connectedPorts.Count() == 1)
                {
                    VirtualConnectionPorts.Remove(connectedPorts.First());
                }
            }
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
        }

        /// <summary>
        /// Add Object to Bus
        /// </summary>
        /// <param name="objectToAdd"></param>
        /// <returns></returns>
        public override IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd)
        {
            // Adds the guid without a duplicate check; adding the same object twice also creates a
            // second port.
            ConnectedObjectsGuids.Add(objectToAdd.ObjectGuid);

            // With the two fixed ports present the first added device gets index 3, the next 4;
            // a new port takes the index after the highest one in use.
            int count = VirtualConnectionPorts.Max(port => port.ConnectorID) + 1;
            IExplicitAndImplicitConnector connector = new VirtualConnector(this, count)
            {
                Name = PORT_TO_CONNECTEDDEVICE_NAME + objectToAdd.ObjectGuid
            };
            IConnectionPort conn = new EthernetConnectionPort(connector)
            {
                TooltipText = PORT_TO_CONNECTEDDEVICE_NAME
            };
            VirtualConnectionPorts.Add(conn);
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
            IConnectionPort deviceConnectionPortToReturn = objectToAdd.VirtualConnectionPort;
            IConnectionModel connectionModel = new ConnectionModel(conn, deviceConnectionPortToReturn);
            // This bus watches each connection it creates, so its handler sees later changes.
            connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
            return connectionModel;
        }

        public override IConnectionModel ConnectDeviceModelToBus(Guid deviceModelGuid, IConnectionPort devicePortToConnectWithBus)
        {
            // Returns null for a port that is already connected, and changes nothing.
            if (!devicePortToConnectWithBus.IsAlreadyConnected)
            {
                Guid joinedDeviceOrChildGuid;

                IPortManager portManager = devicePortToConnectWithBus.PortManager;
                // Ports of a child in a modular device are registered under the parent's guid, so
                // removal must also use that guid.
                if (portManager != null) // a child of the modular device should be connected with the network -> use parent device guid
                {
                    joinedDeviceOrChildGuid = portManager.ObjectGuid; // use parents guid of the modular device
                    ConnectedObjectsGuids.Add(joinedDeviceOrChildGuid);
                }
                else
                {
                    ConnectedObjectsGuids.Add(deviceModelGuid);   // use guid of the device itself
                    joinedDeviceOrChildGuid = deviceModelGuid;
                }

                int count = VirtualConnectionPorts.Max(port => port.ConnectorID) + 1;
                IExplicitAndImplicitConnector connector = new VirtualConnector(this, count)
                {
                    Name = PORT_TO_CONNECTEDDEVICE_NAME + joinedDeviceOrChildGuid
                };
                IConnectionPort conn = new EthernetConnectionPort(connector)
                {
                    TooltipText = PORT_TO_CONNECTEDDEVICE_NAME
                };
                VirtualConnectionPorts.Add(conn);
                NotifyPropertyChanged("VirtualDeviceConnectorPorts");
                NotifyPropertyChanged("HasFreeConnectionPort");
                IConnectionModel connectionModel = new ConnectionModel(conn, devicePortToConnectWithBus);
                connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
                return connectionModel;
            }
            else
                return null;
        }

        /// <summary>
        /// Indicates wether a serial or an ethernet device should be added
        /// </summary>
        /// <returns></returns>
        public override string AddDeviceMessage()
        {
            return "MachineConfiguration:Add_ObjectToBus_GenericEthernetBusMsg_txt";
        }
        #endregion
    }
}
