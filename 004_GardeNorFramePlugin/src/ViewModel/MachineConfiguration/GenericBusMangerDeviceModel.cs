/*
 * Shared base for bus manager device models that track the devices on their bus by GUID and expose
 * virtual connection ports for them. Derived classes create the port to their own device and the
 * free port, and add or remove per-device ports named PORT_TO_CONNECTEDDEVICE_NAME followed by the
 * device GUID. CreateConnectionBetweenBusAndDeviceModel and VirtualDeviceConnectorPorts find those
 * ports again by that name. A second GUID collection records connected devices whose connection
 * has consistency checks disabled; it is filled from connection PropertyChanged events and pruned
 * whenever a GUID is removed from the main collection. Capacity is derived from MaxBusObjects, the
 * connected count and IsBusBlocked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public abstract class GenericBusMangerDeviceModel : DeviceModel, INetworkBus, IPortManager, IBusDeviceModel
    {
        /// <summary>
        /// Ports are told apart by comparing their Name with these localised strings, so
        /// VirtualDeviceConnectorPorts and the GUID lookups depend on them.
        /// </summary>
        public static readonly string FREE_PORT_NAME = new Loc("MachineConfiguration:GenericBusManagerDeviceModel_FreePort_txt").Text;

        public static readonly string PORT_TO_CONNECTEDDEVICE_NAME
            = new Loc("MachineConfiguration:GenericBusManagerDeviceModel_VirtualInterfaceToConnectedDevice_txt").Text;

        public static readonly string PORT_TO_DEVICE_NAME
            = new Loc("MachineConfiguration:GenericBusManagerDeviceModel_VirtualInterfaceToDevice_txt").Text;

        /// <summary>
        /// Outsiders can only read this, through BusIsBlockedWhenDeviceIsDirectlyAdded; only
        /// derived classes can set it.
        /// </summary>
        protected bool busIsBlockedWhenDeviceIsAdded;

        /// <summary>
        ///     This observable collection holds a GUID for each DeviceModel, that is connected to "this" Bus.
        /// </summary>
        private readonly ObservableCollection<Guid> connectedObjectsGuids = new ObservableCollection<Guid>();


        /// <summary>
        ///     List of modules connected that don't have consistency checks for Master
        /// </summary>
        private readonly ObservableCollection<Guid> connectedObjectsNoConsistencyCheck
            = new ObservableCollection<Guid>();

        private IConflictsInformationObject communicationConflictsInformation;

        /// <summary>
        ///     Holds the IConnectionPort that is required to connect this bus BusMaterDeviceModel with it's corresponding
        ///     DeviceModel.
        /// </summary>
        protected IConnectionPort connectionPortToDevice;

        /// <summary>
        ///     This is the Port that will be used when connecting a new device to this bus.
        /// </summary>
        protected IConnectionPort freePort;

        private bool hasSomeAddressConflicts;

        private bool hasSomePhysicalConflicts;

        private bool isBusBlocked;

        protected GenericBusMangerDeviceModel(IDevice device)
            : base(device)
        {
            // Wired once here so that every removal from the connected GUIDs also prunes the
            // no-consistency-check collection.
            connectedObjectsGuids.CollectionChanged += ConnectedObjectsGuids_CollectionChanged;
        }

        private void ConnectedObjectsGuids_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            var oldItems = e.OldItems;
            // Remove all From No Consistency Collection
            if (e.Action == NotifyCollectionChangedAction.Remove && oldItems != null)
            {
                foreach (var oldObj in oldItems)
                {
                    // An item that is not a Guid maps to Guid.Empty and is skipped.
                    var oldGuid = oldObj is Guid ? (Guid)oldObj : Guid.Empty;
                    if (oldGuid != Guid.Empty)
                        if (connectedObjectsNoConsistencyCheck.Contains(oldGuid))
                            connectedObjectsNoConsistencyCheck.Remove(oldGuid);
                }
            }
        }

        /// <summary>
        /// Derived classes attach this to each bus connection they create; it reacts only to a
        /// change of ConsistencyChecksDisabled.
        /// </summary>
        protected void ConnectionModelToConnectedBusDevice_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            var cm = sender as IConnectionModel;
            if (cm != null)
                if (e.PropertyName.Equals("ConsistencyChecksDisabled"))
                {
                    // Picks the GUID of the far end from this bus. If the start port belongs to
                    // this bus, the end side is used, otherwise the start side. On that side the
                    // port manager's GUID wins over the owning device's GUID, which matches how
                    // the Ethernet master stores built-in managers in ConnectedObjectsGuids.
                    var deviceGuid = cm.StartConnectionPort.DeviceGuidItBelongsTo == ObjectGuid
                        ? (cm.EndConnectionPort.PortManager == null
                            ? cm.EndConnectionPort.DeviceGuidItBelongsTo
                            : cm.EndConnectionPort.PortManager.ObjectGuid)
                        : (cm.StartConnectionPort.PortManager == null
                            ? cm.StartConnectionPort.DeviceGuidItBelongsTo
                            : cm.StartConnectionPort.PortManager.ObjectGuid);
                    if (cm.ConsistencyChecksDisabled)
                    {
                        // The Contains checks keep each GUID at most once in the collection.
                        if (!connectedObjectsNoConsistencyCheck.Contains(deviceGuid))
                            connectedObjectsNoConsistencyCheck.Add(deviceGuid);
                    }
                    else
                    {
                        if (connectedObjectsNoConsistencyCheck.Contains(deviceGuid))
                            connectedObjectsNoConsistencyCheck.Remove(deviceGuid);
                    }
                }
        }

        /// <summary>
        ///     Returns all connector ports that are used to physically connect a device that is attached to Bus
        /// </summary>
        public List<IConnectionPort> VirtualDeviceConnectorPorts
        {
            get
            {
                // Leaves out the port to this bus's own device and the free port, keeping only the
                // per-device ports. The Select is an identity projection, and a new list is built
                // on each read.
                return VirtualConnectionPorts.Select(port => port)
                    .Where(
                        port =>
                        !port.Name.Equals(PORT_TO_DEVICE_NAME) && !port.Name.Equals(FREE_PORT_NAME))
                    .ToList();
            }
        }


        public bool HasSomeAddressConflicts
        {
            get { return hasSomeAddressConflicts; }
            set
            {
                hasSomeAddressConflicts = value;
                NotifyPropertyChanged("HasSomeAddressConflicts");
            }
        }

        public bool HasSomePhysicalConflicts
        {
            get { return hasSomePhysicalConflicts; }
            set
            {
                hasSomePhysicalConflicts = value;
                NotifyPropertyChanged("HasSomePhysicalConflicts");
            }
        }

        public IConnectionPort ConnectionPortToDevice => connectionPortToDevice;
        public IConflictsInformationObject CommunicationConflictsInformation
        {
            get { return communicationConflictsInformation; }
            set
            {
                communicationConflictsInformation = value;
                NotifyPropertyChanged("CommunicationConflictsInformation");
            }
        }

        public ObservableCollection<Guid> ConnectedObjectsGuids => connectedObjectsGuids;

        public bool HasFreeConnectionPort
        {
            get
            {
                if (IsBusBlocked)
                    return false;
                // The + 1 means a free port is reported only while count + 1 stays below
                // MaxBusObjects. For example, with 127 allowed, 125 connected gives 127 > 126,
                // which is true, and 126 connected gives 127 > 127, which is false.
                return MaxBusObjects > ConnectedObjectsGuids.Count + 1;
            }
        }

        public virtual bool AllowToDirectlyAddDevices => true;

        public IConnectionPort VirtualConnectionPort => connectionPortToDevice;

        public abstract IConnectionPort FreePort { get; }
        public abstract int MaxBusObjects { get; set; }
        public abstract DeviceTypes BusType { get; }
        public abstract Color PortColor { get; }
        public abstract Brush PortColorBrush { get; }

        public abstract ICollection<IParameterElement> AddressParameters { get; }
        public abstract IParameterValueObject AddressParameter { get; }

        public virtual IParameterValueObject BaudrateParameter => null;

        public IConnectionModel CreateConnectionBetweenBusAndDeviceModel(IBusDeviceModel busDeviceModel)
        {
            // Returns a connection only for a device already in ConnectedObjectsGuids that has
            // exactly one port with its name; otherwise it returns null. No collection changes,
            // and no PropertyChanged handler is attached to the result.
            if (connectedObjectsGuids.Contains(busDeviceModel.ObjectGuid))
            {
                var result = VirtualDeviceConnectorPorts.Select(port => port).Where(
                    port => port.Name.Equals(PORT_TO_CONNECTEDDEVICE_NAME + busDeviceModel.ObjectGuid));
                if (result.Count() == 1)
                {
                    var startConnector = result.First();
                    return new ConnectionModel(startConnector, busDeviceModel.VirtualConnectionPort);
                }
            }
            return null;
        }

        public abstract void RemoveObjectFromBus(IBusDeviceModel objectToRemove);
        public abstract IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd);
        public bool IsBusBlocked { get { return isBusBlocked; } set { isBusBlocked = value; } }

        public abstract IConnectionModel ConnectDeviceModelToBus(Guid deviceModelGuid,
            IConnectionPort devicePortToConnectWithBus);

        public void RemoveConnectedDeviceModelFromBus(Guid connectedDeviceModelGuid,
            IConnectionPort virtualPortToDevice)
        {
            // A GUID that is not on the bus still triggers both notifications below. IsBusBlocked
            // is cleared only when the given port was actually removed.
            if (ConnectedObjectsGuids.Contains(connectedDeviceModelGuid))
            {
                ConnectedObjectsGuids.Remove(connectedDeviceModelGuid);
                if (VirtualConnectionPorts.Contains(virtualPortToDevice))
                {
                    VirtualConnectionPorts.Remove(virtualPortToDevice);
                    IsBusBlocked = false;
                }
            }
            NotifyPropertyChanged("VirtualDeviceConnectorPorts");
            NotifyPropertyChanged("HasFreeConnectionPort");
        }

        public bool BusIsBlockedWhenDeviceIsDirectlyAdded => busIsBlockedWhenDeviceIsAdded;

        public ObservableCollection<Guid> ConnectedObjectsNoConsistencyCheck
            => connectedObjectsNoConsistencyCheck;

        public virtual void PerformActionBeforeADeviceWasDirectlyAdded() { }

        public virtual string AddDeviceMessage()
        {
            // Returns a localisation key, not resolved text; derived classes can return a
            // different key.
            return "MachineConfiguration:Add_ObjectToBus_StandardMsg_txt";
        }
    }
}
