using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using System.Collections;


namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class CANOpenMangerDeviceModel : GenericBusMangerDeviceModel
    {
        /// <summary>
        /// The default limit of 127 matches the CANopen node-ID range 1 to 127.
        /// </summary>
        private int maxBusObjects = 127;

        #region cTor 

        public CANOpenMangerDeviceModel(IDevice device, IConnectionPort connectionPort)
            : base(device)
        {
            // Connector index 1 is the port toward the device and index 2 is the free port. Ports
            // for connected devices are numbered after the highest index in use.
            var connector = new VirtualConnector(this, 1) { Name = PORT_TO_DEVICE_NAME };
            connectionPortToDevice = new CanBusConnectionPort(connector) { TooltipText = PORT_TO_DEVICE_NAME };
            VirtualConnectionPorts.Add(connectionPortToDevice);

            var freeBusConnector = new VirtualConnector(this, 2) { Name = FREE_PORT_NAME };

            freePort = new CanBusConnectionPort(freeBusConnector);
            freePort.TooltipText = FREE_PORT_NAME;
            VirtualConnectionPorts.Add(freePort);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns the maximum Bus devices
        /// </summary>
        public override int MaxBusObjects
        {
            get { return maxBusObjects; }
            set { maxBusObjects = value; }
        }

       
        /// <summary>
        /// Gets the bus type
        /// </summary>
        public override DeviceTypes BusType
        {
            get { return DeviceTypes.CANopen_Manager; }
        }

        /// <summary>
        /// Return the free port which can be use to plugged a new device
        /// </summary>
        public override IConnectionPort FreePort
        {
            get { return freePort; }
        }

        /// <summary>
        /// Gets the CANOpen Manager  port color
        /// </summary>
        public override Color PortColor
        {
            get { return NetworkColorCoding.CANopenColor; }
        }

        /// <summary>
        /// Gets the CANOpen Manager port color brush
        /// </summary>
        public override Brush PortColorBrush
        {
            get { return NetworkColorCoding.CANopenColorBrush; }
        }

        public override ICollection<IParameterElement> AddressParameters
        {
            get
            {
                var elements = new List<IParameterElement>();

                // The node ID is looked up only on the "Common.CANbus" interface; an empty list
                // means the device has no such parameter.
                var element = GetSpecificParameter(ParameterIDs.CANOpen_Node_ID, new[] { "Common.CANbus" });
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
                // Returns the node ID from the first implicit connector that has one, or null if
                // none has.
                foreach (IExplicitAndImplicitConnector connector in ImplicitConnectors)
                {
                    string interfaceName = connector.InterfaceName;
                    IParameterElement element = GetSpecificParameter(ParameterIDs.CANOpen_Node_ID, new[] { interfaceName });
                    if (element != null)
                        return element;
                }
                return null;
            }
        }

        /// <summary>
        /// overriden for add bus device.
        /// </summary>
        /// <param name="objectToAdd"></param>
        /// <returns>the Bus  Connection Model</returns>
        public override IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd)
        {
            // The GUID is recorded before the port is created, and each port's name embeds the
            // GUID, so later lookups find a device's port by name.
            ConnectedObjectsGuids.Add(objectToAdd.ObjectGuid);
            // The new port takes the index after the highest one in use.
            var connector = new VirtualConnector(this, VirtualConnectionPorts.Max(port => port.ConnectorID) + 1) { 
                Name = String.Format("{0}{1}", PORT_TO_CONNECTEDDEVICE_NAME, objectToAdd.ObjectGuid) };

            var connectionPort = new CanBusConnectionPort(connector) { TooltipText = PORT_TO_CONNECTEDDEVICE_NAME };
            VirtualConnectionPorts.Add(connectionPort);

            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");

            IConnectionPort objectPort = objectToAdd.VirtualConnectionPort;
            var connectionModel = new ConnectionModel(connectionPort, objectPort);
            connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
            return connectionModel;
        }

        /// <summary>
        /// Connect the device model to the bus using an already existing virtual port, if no virtual port is available
        /// creates a new one.
        /// 
        /// If the device model is already connected, and has a free port, 
        /// we return null, meaning we couldn't perform a connection to a new port
        /// </summary>
        public override IConnectionModel ConnectDeviceModelToBus(Guid deviceModelGuid, IConnectionPort devicePortToConnectWithBus)
        {
            // A new port is created only when the device's port is free and the device is not yet
            // recorded on this bus.
            if (!devicePortToConnectWithBus.IsAlreadyConnected
                && !ConnectedObjectsGuids.Contains(deviceModelGuid))  //Create new
            {
                ConnectedObjectsGuids.Add(deviceModelGuid);

                var connector = new VirtualConnector(this, VirtualConnectionPorts.Max(port => port.ConnectorID) + 1) { 
                    Name = String.Format("{0}{1}", PORT_TO_CONNECTEDDEVICE_NAME, deviceModelGuid) };

                var connectionPort = new CanBusConnectionPort(connector) { TooltipText = PORT_TO_CONNECTEDDEVICE_NAME };
                VirtualConnectionPorts.Add(connectionPort);

                NotifyPropertyChanged("VirtualDeviceConnectorPorts");
                NotifyPropertyChanged("HasFreeConnectionPort");

                var connectionModel = new ConnectionModel(connectionPort, devicePortToConnectWithBus);
                connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
                return connectionModel; 
            }
            else if (!devicePortToConnectWithBus.IsAlreadyConnected 
                && ConnectedObjectsGuids.Contains(deviceModelGuid))          // Reconnect device
            {
                // A known device reuses its existing named port, but only when that port is not
                // already connected.
                IConnectionPort alreadyExistingPortBetweenConnectorAndCANOpenManager = VirtualConnectionPorts.Where(
                    port => port.Name.Equals(String.Format("{0}{1}", PORT_TO_CONNECTEDDEVICE_NAME, deviceModelGuid))).FirstOrDefault();

                if (alreadyExistingPortBetweenConnectorAndCANOpenManager != null && !alreadyExistingPortBetweenConnectorAndCANOpenManager.IsAlreadyConnected)
                {
                    var connectionModel = new ConnectionModel(alreadyExistingPortBetweenConnectorAndCANOpenManager, devicePortToConnectWithBus);
                    connectionModel.PropertyChanged += ConnectionModelToConnectedBusDevice_PropertyChanged;
                    return connectionModel;
                }
            }
            
            // Null means no connection was made: the device port is already in use, or the known
            // device's port is missing or already connected.
            return null;
        }

        /// <summary>
        /// Overriden for remove device.
        /// </summary>
        /// <param name="objectToRemove"></param>
        public override void RemoveObjectFromBus(IBusDeviceModel objectToRemove)
        {
            if (ConnectedObjectsGuids.Contains(objectToRemove.ObjectGuid))
            {
                ConnectedObjectsGuids.Remove(objectToRemove.ObjectGuid);
                IEnumerable<IConnectionPort> result = VirtualDeviceConnectorPorts.Select(port => port).
                                                Where(port => port.Name.Equals(String.Format("{0}{1}",
                                                PORT_TO_CONNECTEDDEVICE_NAME, objectToRemove.ObjectGuid)));
                // The port is removed only when exactly one port carries the device's name. With
                // zero or several matches, only the GUID is dropped.
                if (result.Count() == 1)
                {
                    VirtualConnectionPorts.Remove(result.First());
                }
            }

            // Change notifications are raised even when the device was not on this bus.
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");

        }

        #endregion
    }
}
