using System;
using System.Linq;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Model for a generic ASInterfaceBusManger.
    /// </summary>
    public class ASInterfaceBusManagerDeviceModel : GenericBusMangerDeviceModel, INonCoDeSysDeviceModel
    {
        private int maxBusObjects = 63;

        /// <summary>
        /// Generic constructor model of the Device
        /// </summary>
        /// <param name="device"></param>
        public ASInterfaceBusManagerDeviceModel(IDevice device)
            : base(device)
        {
            VirtualConnector virtualConnector = new VirtualConnector(this, 1) { Name = PORT_TO_DEVICE_NAME };
            
            this.connectionPortToDevice = new ASIConnectionPort(virtualConnector) { TooltipText = PORT_TO_DEVICE_NAME };
            this.VirtualConnectionPorts.Add(this.connectionPortToDevice);

            virtualConnector = new VirtualConnector(this, 2) { Name = FREE_PORT_NAME };
            this.freePort = new ASIConnectionPort(virtualConnector, this) { TooltipText = FREE_PORT_NAME };
            this.VirtualConnectionPorts.Add(this.freePort);

            //this feature is removed to enable editor to add compact io modules, sub bus devices etc.
            //this busIsBlockedWhenDeviceIsAdded is used to know that the bus is by default blocked when
            //adding a device to the bus, but it is not blocked when configuring it from hardware configuration.
            busIsBlockedWhenDeviceIsAdded = false;
        }

        /// <summary>
        /// Gets the free port of the bus manager device model.
        /// </summary>
        public override IConnectionPort FreePort
        {
            get
            {
                return freePort;
            }
        }

        /// <summary>
        /// Gets the max number of slaves for IEC Communication.
        /// </summary>
        /// <value>The max bus objects.</value>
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

        public override DeviceTypes BusType
        {
            get
            {
                return DeviceTypes.NonCoDeSys_VirtualASInterfaceBus_Device;
            }
        }

        public override System.Windows.Media.Color PortColor
        {
            get
            {
                return NetworkColorCoding.AsiConnectionColor;
            }
        }

        public override System.Windows.Media.Brush PortColorBrush
        {
            get
            {
                return NetworkColorCoding.AsiConnectionColorBrush;
            }
        }

        /// <summary>
        /// Gets the availabe Parameters of a device
        /// </summary>
        /// <value>The parameters.</value>
        public override System.Collections.Generic.ICollection<GardeNor.Frame.Plugin.CoDeSys.IParameterElement> AddressParameters
        {
            get
            {
                return new System.Collections.ObjectModel.Collection<GardeNor.Frame.Plugin.CoDeSys.IParameterElement>();
            }
        }

        /// <summary>
        /// This property is used to get the parameter value of device
        /// </summary>
        public override GardeNor.Frame.Plugin.CoDeSys.IParameterValueObject AddressParameter
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Remove the object from internal list and free the bus index
        /// </summary>
        /// <param name="objectToRemove">Object which shoul be removed</param>
        public override void RemoveObjectFromBus(IBusDeviceModel objectToRemove)
        {
            // Remove the added port when the device is removed
            if (ConnectedObjectsGuids.Contains(objectToRemove.ObjectGuid))
            {
                ConnectedObjectsGuids.Remove(objectToRemove.ObjectGuid);

                var portsToRemove = VirtualDeviceConnectorPorts.Select<IConnectionPort, IConnectionPort>(port => port).Where(port => port.Name.Equals(PORT_TO_CONNECTEDDEVICE_NAME + objectToRemove.ObjectGuid));
                if (portsToRemove.Count() == 1)
                {
                    VirtualConnectionPorts.Remove(portsToRemove.First());
                }
            }
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
        }

        /// <summary>
        /// Adds the object to the bus by creating a port for it and returns the connection to that port.
        /// </summary>
        /// <returns></returns>
        public override IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd)
        {
            ConnectedObjectsGuids.Add(objectToAdd.ObjectGuid);

            VirtualConnector virtualConnector = new VirtualConnector(this, VirtualConnectionPorts.Max(existing => existing.ConnectorID) + 1) { Name = PORT_TO_CONNECTEDDEVICE_NAME + objectToAdd.ObjectGuid };

            var port = new ASIConnectionPort(virtualConnector) { TooltipText = PORT_TO_CONNECTEDDEVICE_NAME };
            this.VirtualConnectionPorts.Add(port);
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");

            var connectionPort = objectToAdd.VirtualConnectionPort;
            var result = new ConnectionModel(port, connectionPort);
            result.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ConnectionModelToConnectedBusDevice_PropertyChanged);
            
            return result;
        }

        /// <summary>
        /// Handles the Bus Connection for the Device with the same state as the @ConnectPortOfDeviceModel
        /// </summary>
        /// <param name="deviceModelGuid"></param>
        /// <param name="devicePortToConnectWithBus"></param>
        /// <returns></returns>
        public override IConnectionModel ConnectDeviceModelToBus(Guid deviceModelGuid, IConnectionPort devicePortToConnectWithBus)
        {
            if (devicePortToConnectWithBus.IsAlreadyConnected == false &&
                !this.ConnectedObjectsGuids.Contains(deviceModelGuid))
            {
                // Get new port name and add port
                this.ConnectedObjectsGuids.Add(deviceModelGuid);

                VirtualConnector virtualConnector = new VirtualConnector(this, VirtualConnectionPorts.Max(existing => existing.ConnectorID) + 1) { Name = PORT_TO_CONNECTEDDEVICE_NAME + deviceModelGuid };

                ASIConnectionPort port = new ASIConnectionPort(virtualConnector) { TooltipText = PORT_TO_CONNECTEDDEVICE_NAME };
                this.VirtualConnectionPorts.Add(port);
                NotifyPropertyChanged("VirtualDeviceConnectorPorts");
                NotifyPropertyChanged("HasFreeConnectionPort");

                var result = new ConnectionModel(port, devicePortToConnectWithBus);
                result.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ConnectionModelToConnectedBusDevice_PropertyChanged);
                return result;
            }
            else if (devicePortToConnectWithBus.IsAlreadyConnected == false &&
                this.ConnectedObjectsGuids.Contains(deviceModelGuid))
            {
                //The device was inserted (and not selected) as an empty box, the port name is as described
                //in addobjectgrid count + 1, since the portToDevice is the only port per default.
                var portToConnect = this.VirtualConnectionPorts.Where(port => port.Name.Equals(PORT_TO_CONNECTEDDEVICE_NAME + deviceModelGuid)).FirstOrDefault();
                if (null != portToConnect && portToConnect.IsAlreadyConnected == false)
                {
                    var result =
                        new ConnectionModel(portToConnect, devicePortToConnectWithBus);
                    result.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ConnectionModelToConnectedBusDevice_PropertyChanged);
                    return result;

                }
                return null;

            }
            return null;

        }
    }
}
