/*
 * Wraps a configuration device as a view-model for a canvas-based machine configuration editor.
 * Most descriptive properties read straight through to the wrapped device, while layout, conflict
 * flags, online state, child-device collections and GUIDs are stored here and announce changes
 * through PropertyChanged. Change handlers on the port, application and expansion-module
 * collections re-raise the derived properties that read those collections, such as the split port
 * lists, the active application and expansion support. Geometry helpers test rectangle overlap
 * with another model and probe a ring of points just outside this model's bounds on a canvas to
 * collect visual elements of a given type. Setting Position tells every real and virtual port that
 * its control position is changing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Delegates identity, version and capability data to the wrapped device and keeps editor state
    /// itself. Most setters raise PropertyChanged even when the new value equals the old one.
    /// </summary>
    public class DeviceModel : IDeviceModel
    {
        #region members

        /// <summary>
        /// The wrapped device. It is replaced wholesale by SetCoDeSysDevice, and every read-through
        /// property, such as Vendor or DeviceVersion, reads whichever instance is current.
        /// </summary>
        protected IDevice device;
        private readonly ObservableCollection<IDeviceApplication> deviceApplications = new ObservableCollection<IDeviceApplication>();
        private readonly ObservableCollection<IConnectionPort> virtualConnectionPorts = new ObservableCollection<IConnectionPort>();
        private ObservableCollection<IConnectionPort> connectionPorts = new ObservableCollection<IConnectionPort>();
        private ObservableCollection<IDeviceModel> embeddedFunctions = new ObservableCollection<IDeviceModel>();
        private ObservableCollection<IDeviceModel> expertIOs = new ObservableCollection<IDeviceModel>();
        private ObservableCollection<IDeviceModel> embeddedIOs = new ObservableCollection<IDeviceModel>();
        private ObservableCollection<IDeviceModel> tm5 = new ObservableCollection<IDeviceModel>();
        private ObservableCollection<IDeviceModel> softMotionGeneral = new ObservableCollection<IDeviceModel>();
        private ObservableCollection<IDeviceModel> localConnectorDevices = new ObservableCollection<IDeviceModel>();
        private ObservableCollection<IExpansionModuleDeviceModel> expansionModuleDevices = new ObservableCollection<IExpansionModuleDeviceModel>();
        /// <summary>
        /// Default collection view over expansionModuleDevices, sorted by Index in the constructor.
        /// Bindings through this view see ascending Index order while the collection itself keeps
        /// insertion order.
        /// </summary>
        private readonly ICollectionView expansionModulesDevicesCollectionView;
        private bool hasAddressConflict;
        private ObservableCollection<IInterfaceBusConnector> interfaceBusConnectors = new ObservableCollection<IInterfaceBusConnector>();
        private double height;
        private OnlineState onlineState;
        /// <summary>
        /// Initial canvas location. HitTest, GetUnderlyingConnections and UpdateConnectorPositions
        /// all work from this value.
        /// </summary>
        private Point position = new Point(0, 50);
        private double width;
        private int zIndex;
        private bool expansionModulesExpanderExpanded;
        private bool physicalConsistencyChecksDisabled;
        private bool protocolConsistencyChecksDisabled;
        private bool hasPhysicalConflict;
        /// <summary>
        /// Fallback footprint that HitTest uses for the other model when that model's Width or
        /// Height is still zero.
        /// </summary>
        public static Size StandardSize = new Size(110, 210);
        private ObservableCollection<Guid> hmiApplicationObjectGUIDs = new ObservableCollection<Guid>();
        private Guid plcLogicNodeGuid = Guid.Empty;
        /// <summary>
        /// Exposed as M258_ExpansionModules_Manager_Guid. While it stays empty, both
        /// expansion-support checks pass ObjectGuid to the device instead.
        /// </summary>
        private Guid to_X_Manager_Guid = Guid.Empty;
        private Guid expertIO_Guid = Guid.Empty;
        private Guid embeddedIO_Guid = Guid.Empty;
        private Guid localConnectors_Guid = Guid.Empty;
        private Guid tm5_Guid = Guid.Empty;
        private Guid embeddedAnalogIO_Guid = Guid.Empty;
        /// <summary>
        /// A non-empty value makes HandlesSoftMotionGeneralDevices true.
        /// </summary>
        private Guid softMotionGeneral_Guid = Guid.Empty;
        private bool firmwareLoaderDefined;
        /// <summary>
        /// Stays null until the first AddConnectorDescription, and ClearConnectorDescriptions sets
        /// it back to null. Readers of ConnectorDescriptions must therefore handle null rather than
        /// expect an empty list.
        /// </summary>
        private List<IConnectorDescription> connectorDescriptions = null;
        #endregion


        /// <summary>
        /// HasActiveApplication and NameOfActiveApplication are computed from the collection on
        /// each read, so adding or removing an application must re-raise both for bindings to
        /// refresh.
        /// </summary>
        private void DeviceApplications_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => HasActiveApplication));
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => NameOfActiveApplication));
        }

        /// <summary>
        /// The three port lists are rebuilt from connectionPorts on each read. This handler is the
        /// only thing that tells bindings to re-read them after a port is added or removed.
        /// </summary>
        private void connectionPorts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => AllConnectionPorts));
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => OddConnectionPorts));
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => EvenConnectionPorts));
        }

        /// <summary>
        /// Only SupportsFurtherExpansionModules is re-raised here. SupportsExpansionModules also
        /// depends on the module count but gets no notification from this handler.
        /// </summary>
        private void ExpansionModuleDevices_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => SupportsFurtherExpansionModules));
        }

        /// <summary>
        /// Both edit flags start enabled. The collection-changed handlers are attached to the
        /// collection instances created by the field initializers.
        /// </summary>
        public DeviceModel(IDevice device)
        {
            this.device = device;
            IsSetupEnabled = true;
            IsRemoveEnabled = true;
            connectionPorts.CollectionChanged += connectionPorts_CollectionChanged;
            this.deviceApplications.CollectionChanged += DeviceApplications_CollectionChanged;
            expansionModuleDevices.CollectionChanged += ExpansionModuleDevices_CollectionChanged;
            // GetDefaultView returns the one default view that WPF shares for this collection
            // instance. The sort added below therefore affects every binding that uses the
            // collection's default view.
            expansionModulesDevicesCollectionView = CollectionViewSource.GetDefaultView(expansionModuleDevices);
            SortDescription sortDescription = new SortDescription(ExtensionMethods.GetPropertyName<IExpansionModuleDeviceModel>(expansionModule => expansionModule.Index),
                                                                  ListSortDirection.Ascending);
            expansionModulesDevicesCollectionView.SortDescriptions.Add(sortDescription);
        }

        /// <summary>
        /// Only the given application is flagged, and the others keep their flags. If several are
        /// active, NameOfActiveApplication reports the first one in collection order. The two
        /// notifications are raised by hand because flipping IsActiveApplication does not change
        /// the collection.
        /// </summary>
        public void SetApplicationAsActive(IDeviceApplication application)
        {
            application.IsActiveApplication = true;
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => HasActiveApplication));
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => NameOfActiveApplication));
        }

        public void SetApplicationsAsInactive()
        {
            // ToList takes a snapshot so that ForEach can run over the applications. Afterwards,
            // HasActiveApplication reads false and NameOfActiveApplication reads the empty string.
            DeviceApplications.ToList().ForEach(application => application.IsActiveApplication = false);
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => HasActiveApplication));
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => NameOfActiveApplication));
        }


        public bool IsContextMenuEnabled
        {
            // The context menu stays available as long as either action is allowed. Changing
            // IsSetupEnabled or IsRemoveEnabled raises no notification for this property.
            get { return IsSetupEnabled || IsRemoveEnabled; }
        }

        public bool IsSetupEnabled { get; set; }

        public bool IsRemoveEnabled { get; set; }

        /// <summary>
        /// Swaps the wrapped device without raising any PropertyChanged. Bindings to read-through
        /// properties keep showing the old device's values until something re-raises them.
        /// </summary>
        public void SetCoDeSysDevice(IDevice coDeSysDevice)
        {
            this.device = coDeSysDevice;
        }

        #region IDeviceInformation

        public Guid ObjectGuid
        {
            get { return device.ObjectGuid; }
        }

        public List<string> DeviceFamilies
        {
            get { return device.DeviceFamilies; }
        }

        public Guid ParentObjectGuid
        {
            get { return device.ParentGuid; }
        }

        public Image DeviceImage
        {
            get { return device.DeviceImage; }
        }

        public string OriginalDeviceName
        {
            get { return device.OriginalDeviceName; }
        }

        public string DefaultInstanceName
        {
            get { return device.DefaultInstanceName; }
        }

        public Collection<IExplicitAndImplicitConnector> ImplicitConnectors
        {
            get { return device.ImplicitConnectors; }
        }

        public bool HasAddressConflict
        {
            get { return hasAddressConflict; }
            // HasSomeConflict is re-raised as well because it is derived from this flag.
            set
            {
                hasAddressConflict = value;
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => HasAddressConflict));
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => HasSomeConflict));
            }
        }

        public bool HasPhysicalConflict
        {
            get { return hasPhysicalConflict; }
            // HasSomeConflict is re-raised for the same reason as in HasAddressConflict.
            set
            {
                hasPhysicalConflict = value;
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => HasPhysicalConflict));
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => HasSomeConflict));
            }
        }


        public bool HasSomeConflict
        {
            get { return HasPhysicalConflict || HasAddressConflict;}
        }

        public Point Position
        {
            get { return position; }
            // The notification is raised before the ports are told to update, so listeners already
            // see the new position when the ports react.
            set
            {
                position = value;
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => Position));
                UpdateConnectorPositions();
            }
        }

        public string Vendor
        {
            get { return device.Vendor; }
        }

        public string OrderNumber
        {
            get { return device.OrderNumber; }
        }

        public string CustomName
        {
            get { return device.CustomName; }
            set
            {
                device.CustomName = value;
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => CustomName));
            }
        }

        public string DeviceVersion
        {
            get { return device.DeviceVersion; }
        }

        public string Description
        {
            get { return device.Description; }
        }

        public ICollectionView ExpansionModuleDevicesCollectionView
        {
            get { return expansionModulesDevicesCollectionView; }
        }

        public ObservableCollection<IExpansionModuleDeviceModel> ExpansionModuleDevices
        {
            get { return expansionModuleDevices; }
            set { expansionModuleDevices = value; }
        }

        /// <summary>
        /// Width and Height raise no change notification. HitTest and GetUnderlyingConnections use
        /// them for this model's extent, and zero means no extent.
        /// </summary>
        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public int ZIndex
        {
            get { return zIndex; }
            set
            {
                zIndex = value;
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => ZIndex));
            }
        }

        public ObservableCollection<IConnectionPort> VirtualConnectionPorts
        {
            get { return virtualConnectionPorts; }
        }

        /// <summary>
        /// Returns a new list each time, with virtual ports first and then real ports, so changes
        /// to the result do not reach either collection.
        /// </summary>
        public ICollection<IConnectionPort> AllConnectionPorts
        {
            get
            {
                return VirtualConnectionPorts.Concat(ConnectionPorts).ToList();
            }
        }

        public ObservableCollection<IConnectionPort> ConnectionPorts
        {
            get { return connectionPorts; }
            set { connectionPorts = value; }
        }

        /// <summary>
        /// Builds a new list on each read. Ports that are not copied from a child device and have
        /// an even ConnectorID come first, ordered by ConnectorID. The copied ports at the 2nd, 4th
        /// and later positions follow. For example, ordinary IDs 0 to 3 plus copied ports A, B, C
        /// give 0, 2, B.
        /// </summary>
        public ICollection<IConnectionPort> EvenConnectionPorts
        {
            get
            {
                // First normal ports
                List<IConnectionPort> lstPorts = (from port in connectionPorts
                                                  where port.PortIsCopiedFromChildDevice == false && port.ConnectorID%2 == 0
                                                  orderby port.ConnectorID
                                                  select port).ToList();
                // Then copied ports
                lstPorts.AddRange(EvenCopiedPorts);

                return lstPorts;
            }
        }

        /// <summary>
        /// The loop walks 1-based even positions, i = 2, 4, …, and yields index i - 1. For copied
        /// ports A, B, C the length is 3, so only i = 2 runs and B is yielded. When there are fewer
        /// than two copied ports, nothing is yielded.
        /// </summary>
        private IEnumerable<IConnectionPort> EvenCopiedPorts
        {
            get
            {
                for (int i = 2; i <= CopiedPorts.Length; i += 2)
                {
                    yield return CopiedPorts[i - 1];
                }
            }
        }

        /// <summary>
        /// Rebuilt from connectionPorts on every access, keeping collection order. EvenCopiedPorts
        /// evaluates it again on each loop step.
        /// </summary>
        private IConnectionPort[] CopiedPorts
        {
            get
            {
                return (from port in connectionPorts
                        where port.PortIsCopiedFromChildDevice == true
                        select port).ToArray();
            }
        }

        /// <summary>
        /// Holds what EvenConnectionPorts leaves out. First come the ordinary ports ordered by
        /// ConnectorID, minus the even ones, which leaves the odd IDs. Then come the copied ports
        /// at the 1st, 3rd and later positions. Continuing the EvenConnectionPorts example gives 1,
        /// 3, A, C. Except returns distinct elements, so a port that appears twice is listed once.
        /// </summary>
        public ICollection<IConnectionPort> OddConnectionPorts
        {
            get
            {

                // First normal ports
                IEnumerable<IConnectionPort> lstNormalPorts = from port in connectionPorts
                                                              where !CopiedPorts.Contains(port)
                                                              orderby port.ConnectorID
                                                              select port;

                IEnumerable<IConnectionPort> lstPorts = lstNormalPorts.Except(EvenConnectionPorts);

                List<IConnectionPort> returnPorts = lstPorts.ToList();

                // Then copied ports
                returnPorts.AddRange(CopiedPorts.Except(EvenConnectionPorts));

                return returnPorts;
            }
        }


        #endregion

        #region IDeviceModel

        public Guid[] ChildObjectGuids
        {
            get { return device.ChildGuids; }
        }

        public ObservableCollection<IDeviceModel> EmbeddedFunctions
        {
            get { return embeddedFunctions; }
            set { embeddedFunctions = value; }
        }

        public int ProjectHandle
        {
            get { return device.ProjectHandle; }
        }

        public DeviceTypes DeviceType
        {
            // Enum.ToObject converts the device's integer type code. A code that no DeviceTypes
            // member defines still passes through as an unnamed enum value.
            get { return (DeviceTypes)Enum.ToObject(typeof(DeviceTypes), device.Type); }
        }

        public string DeviceId
        {
            get { return device.DeviceId; }
        }

        /// <summary>
        /// The rectangles count as overlapping only if both axes overlap. When the other model lies
        /// to the right of or below this one, this model's Width or Height decides. Otherwise the
        /// other model's size decides, or StandardSize when it has no size. Example: this model at
        /// (0, 50) with width 110 and the other at (100, 50) overlap on X because 0 + 110 &gt; 100.
        /// At x = 110 they do not, because edges that only touch are not a hit.
        /// </summary>
        public bool HitTest(IDeviceModel deviceModelToTest)
        {
            Point otherPosition = deviceModelToTest.Position;
            bool xIsHit = false;
            bool yIsHit = false;
            Size itemSize;

            // A model that has not been laid out reports zero size, so the standard device
            // footprint stands in for it.
            if (deviceModelToTest.Width == 0 || deviceModelToTest.Height == 0)
            {
                itemSize = StandardSize;
            }
            else
            {
                itemSize = new Size(deviceModelToTest.Width, deviceModelToTest.Height);
            }

            // A strict comparison sends equal X coordinates to the else branch, which then uses
            // the other model's width.
            if (otherPosition.X > Position.X)
            {
                if (Position.X + Width > otherPosition.X)
                {
                    xIsHit = true;
                }
            }
            else
            {
                if (otherPosition.X + itemSize.Width > Position.X)
                {
                    xIsHit = true;
                }
            }
            if (otherPosition.Y > Position.Y)
            {
                if (Position.Y + Height > otherPosition.Y)
                {
                    yIsHit = true;
                }
            }
            else
            {
                if (otherPosition.Y + itemSize.Height > Position.Y)
                {
                    yIsHit = true;
                }
            }

            bool returnValue = xIsHit && yIsHit;
            return returnValue;
        }

        public bool CheckNameIsValid(string name)
        {
            return device.CheckNameIsValid(name);
        }


        public OnlineState OnlineState
        {
            get { return onlineState; }
            set
            {
                onlineState = value;
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => OnlineState));
            }
        }

        public ObservableCollection<Guid> HMIApplicationObjectGUIDs
        {
            get { return hmiApplicationObjectGUIDs; }
        }

        /// <summary>
        /// Searches the implicit connectors in order, and within each connector the given interface
        /// names. It returns the first parameter whose ID matches on a connector with a matching
        /// interface name, compared by string.Equals, so ordinal and case-sensitive. It returns
        /// null when nothing matches, including when no interface names are passed.
        /// </summary>
        public IParameterElement GetSpecificParameter(ParameterIDs parameterId, params string[] connectorInterfacesInterfaceNames)
        {
            foreach (var connector in ImplicitConnectors)
            {
                foreach (var interfaceName in connectorInterfacesInterfaceNames)
                {
                    if (connector.InterfaceName.Equals(interfaceName))
                    {
                        var parameterCollection = connector.ParameterCollection;

                        foreach (var parameter in parameterCollection)
                        {
                            if (parameter.ID == parameterId)
                            {
                                return parameter;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public ObservableCollection<IDeviceApplication> DeviceApplications
        {
            get { return deviceApplications; }
        }

        public bool HasActiveApplication
        {
            get
            {
                // The first flagged application in collection order decides the result.
                IDeviceApplication activeApplication = DeviceApplications.FirstOrDefault(application => application.IsActiveApplication == true);
                return activeApplication != null;
            }
        }

        /// <summary>
        /// Samples points every 2 units on a ring lying 1 unit outside the model's bounds: above,
        /// below, left and right. Each point is resolved to a visual element of exactly the given
        /// type, and each element is collected once. With a width of 110 there are 55 samples per
        /// horizontal side, at x offsets 0 to 108. The corner points just outside the bounds are
        /// never sampled, and a zero width or height produces no samples along that axis.
        /// </summary>
        public List<object> GetUnderlyingConnections(CustomCanvas canvas, Type type)
        {
            var connections = new List<object>();

            for (var x = 0; x < width; x += 2)
            {
                TryAddHit(connections, type, canvas, new Point(position.X + x, position.Y - 1));
                TryAddHit(connections, type, canvas, new Point(position.X + x, position.Y + height + 1));
            }
            for (var y = 0; y < height; y += 2)
            {
                TryAddHit(connections, type, canvas, new Point(position.X - 1, position.Y + y));
                TryAddHit(connections, type, canvas, new Point(position.X + width + 1, position.Y + y));
            }

            return connections;
        }

        public bool IsFirmwareLoaderDefined
        {
            get { return firmwareLoaderDefined; }
            set { firmwareLoaderDefined = value; NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => IsFirmwareLoaderDefined)); }
        }

        public Guid PLCLogicNodeGuid
        {
            get { return plcLogicNodeGuid; }
            set { plcLogicNodeGuid = value; NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => PLCLogicNodeGuid)); }
        }

        public bool ExpansionModulesExpanderExpanded
        {
            get { return expansionModulesExpanderExpanded; }
            set
            {
                expansionModulesExpanderExpanded = value;
                NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => ExpansionModulesExpanderExpanded));
            }
        }

        /// <summary>
        /// Returns the stored GUID as is. The expansion-support checks, not this property, apply
        /// the ObjectGuid fallback.
        /// </summary>
        public Guid M258_ExpansionModules_Manager_Guid
        {
            get { return to_X_Manager_Guid; }
            set { to_X_Manager_Guid = value; }
        }

        public Guid ExpertIOGuid
        {
            get { return expertIO_Guid; }
            set { expertIO_Guid = value; }
        }

        public Guid EmbeddedIOGuid
        {
            get { return embeddedIO_Guid; }
            set { embeddedIO_Guid = value; }
        }

        public Guid Tm5Guid
        {
            get { return tm5_Guid; }
            set { tm5_Guid = value; }
        }

        public Guid LocalConnectorsGuid
        {
            get { return localConnectors_Guid; }
            set { localConnectors_Guid = value; }
        }

        public Guid EmbeddedAnalogIOGuid
        {
            get { return embeddedAnalogIO_Guid; }
            set { embeddedAnalogIO_Guid = value; }
        }

        public Guid SoftMotionGeneralGuid
        {
            get { return softMotionGeneral_Guid; }
            set { softMotionGeneral_Guid = value; }
        }

        /// <summary>
        /// True once a SoftMotionGeneral GUID has been assigned, and false while it is still
        /// Guid.Empty.
        /// </summary>
        public bool HandlesSoftMotionGeneralDevices
        {
            get { return softMotionGeneral_Guid != Guid.Empty; }
        }


        public ObservableCollection<IDeviceModel> ExpertIOs
        {
            get { return expertIOs; }
            set { expertIOs = value; }
        }

        public ObservableCollection<IDeviceModel> EmbeddedIOs
        {
            get { return embeddedIOs; }
            set { embeddedIOs = value; }
        }

        public ObservableCollection<IDeviceModel> TM5
        {
            get { return tm5; }
            set { tm5 = value; }
        }

        public ObservableCollection<IDeviceModel> SoftMotionGeneral
        {
            get { return softMotionGeneral; }
            set { softMotionGeneral = value; }
        }

        public ObservableCollection<IInterfaceBusConnector> InterfaceBusConnectors
        {
            get { return interfaceBusConnectors; }
            set { interfaceBusConnectors = value; }
        }

        public ObservableCollection<IDeviceModel> LocalConnectorDevices
        {
            get { return localConnectorDevices; }
            set { localConnectorDevices = value; }
        }

        public bool PhysicalConsistencyChecksDisabled
        {
            get { return physicalConsistencyChecksDisabled; }
            set { physicalConsistencyChecksDisabled = value; NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => PhysicalConsistencyChecksDisabled)); }
        }

        public bool ProtocolConsistencyChecksDisabled
        {
            get { return protocolConsistencyChecksDisabled; }
            set { protocolConsistencyChecksDisabled = value; NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => ProtocolConsistencyChecksDisabled)); }
        }

        public string NameOfActiveApplication
        {
            get
            {
                IDeviceApplication activeApplication = DeviceApplications.FirstOrDefault(application => application.IsActiveApplication);
                // Yields the empty string rather than null when no application is active, so
                // bindings get a string either way.
                return activeApplication != null ? activeApplication.Name : string.Empty;
            }
        }

        public bool IsVersionUpdateable
        {
            get
            {
                return device.IsVersionUpdateable;
            }
        }

        public bool IsDeviceChangeable
        {
            get
            {
                return device.IsDeviceChangeable;
            }
        }

        public bool IsOldVersion
        {
            get
            {
                return device.IsOldVersion;
            }
        }

        /// <summary>
        /// Gets if this is a controller device.
        /// </summary>
        public bool IsControllerDevice
        {
            get
            {
                return device.IsControllerDevice;
            }
        }


        /// <summary>
        /// Is this device the target visu host?
        /// </summary>
        public bool IsHMIDevice
        {
            get
            {
                return device.IsHMIDevice;
            }
        }

        /// <summary>
        /// Is this device a DTM container?
        /// </summary>
        public bool IsDTMDevice
        {
            get
            {
                return device.IsDTMDevice;
            }
        }

        /// <summary>
        /// Is this device in simulation mode (e.g. target visu selected)
        /// </summary>
        public bool IsInSimulationMode
        {
            get
            {
                return device.IsInSimulationMode;
            }
        }


        /// <summary>
        /// Already having expansion modules is enough to answer true without asking the device.
        /// With a null or empty module collection, the device decides, given the manager GUID or
        /// this device's own ObjectGuid when no manager GUID has been assigned.
        /// </summary>
        public bool SupportsExpansionModules
        {
            get
            {
                if (ExpansionModuleDevices == null || ExpansionModuleDevices.Count == 0)
                {
                    var m258_ManagerGuid = M258_ExpansionModules_Manager_Guid;
                    if (m258_ManagerGuid == Guid.Empty)
                    {
                        m258_ManagerGuid = ObjectGuid;
                    }
                    // Check if M258
                    return device.SupportsFurtherExpansionModules(m258_ManagerGuid);
                }
                return true;
            }
        }

        /// <summary>
        /// Always asks the device, with the same GUID fallback as SupportsExpansionModules. It is
        /// re-raised whenever the expansion-module collection changes.
        /// </summary>
        public bool SupportsFurtherExpansionModules
        {
            get
            {
                var m258_ManagerGuid = M258_ExpansionModules_Manager_Guid;
                if (m258_ManagerGuid == Guid.Empty)
                {
                    m258_ManagerGuid = ObjectGuid;
                }
                // Check if M258
                return device.SupportsFurtherExpansionModules(m258_ManagerGuid);
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from the Position setter so that each real and virtual port can recompute its
        /// placement. Null entries are skipped rather than failing.
        /// </summary>
        void UpdateConnectorPositions()
        {
            foreach (var port in ConnectionPorts)
            {
                if (port != null)
                {
                    port.OnControlPositionChanging();
                }
            }

            foreach (var port in VirtualConnectionPorts)
            {
                if (port != null)
                {
                    port.OnControlPositionChanging();
                }
            }
        }

        /// <summary>
        /// Checks for subscribers before invoking, so raising with none attached does nothing.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        /// <summary>
        /// Skips empty hits and hits that are already collected. Contains uses the element's
        /// Equals, so the same visual found by several sample points is added once.
        /// </summary>
        private static void TryAddHit(ICollection<object> hits, Type hitType, CustomCanvas canvas, Point hitPosition)
        {
            var hit = GetHit(hitType, canvas, hitPosition);
            if (hit != default(object) && !hits.Contains(hit)) hits.Add(hit);
        }

        private static object GetHit(Type hitType, CustomCanvas canvas, Point hitPosition)
        {
            // Starts from the topmost element under the point and walks up the visual tree. It
            // stops at the canvas or at the root, where GetParent yields null, and returns the
            // first element whose runtime type equals hitType exactly. Subclasses of hitType do
            // not match, and elements above the canvas are never returned.
            for (DependencyObject o = canvas.InputHitTest(hitPosition) as DependencyObject; o != null && o != canvas; o = VisualTreeHelper.GetParent(o))
            {
                if (o.GetType().Equals(hitType)) return o;
            }

            return null;
        }

        /// <summary>
        /// DeviceVersion and IsOldVersion read through to the device, so both are re-raised after
        /// the device updates its version.
        /// </summary>
        public void UpdateVersion()
        {
            device.UpdateVersion();
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => DeviceVersion));
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => IsOldVersion));
        }

        /// <summary>
        /// Only Description is re-raised after the device changes. Other read-through properties
        /// are not announced here.
        /// </summary>
        public void ChangeDevice()
        {
            device.ChangeDevice();
            NotifyPropertyChanged(ExtensionMethods.GetPropertyName(() => Description));
        }

        public int Index { get { return device.Index; } }

        /// <summary>
        /// Always null for this model.
        /// </summary>
        public string AddressAtBus
        {
            get { return null;}
        }

        public List<IConnectorDescription> ConnectorDescriptions
        {
            get { return connectorDescriptions; }
        }

        /// <summary>
        /// Creates the list on first use, so a model without descriptions keeps a null list.
        /// Duplicates are not checked.
        /// </summary>
        public void AddConnectorDescription(IConnectorDescription connectorDescription)
        {
            if (connectorDescriptions == null)
            {
                connectorDescriptions = new List<IConnectorDescription>();
            }
            connectorDescriptions.Add(connectorDescription);
        }

        /// <summary>
        /// Empties the list and then drops it, so ConnectorDescriptions reads null afterwards, not
        /// an empty list. The next Add starts a new list.
        /// </summary>
        public void ClearConnectorDescriptions()
        {
            if (connectorDescriptions != null)
            {
                connectorDescriptions.Clear();
            }
            connectorDescriptions = null;
        }
    }
}
