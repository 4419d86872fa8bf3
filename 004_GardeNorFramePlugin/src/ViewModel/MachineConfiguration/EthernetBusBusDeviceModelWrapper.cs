/*
 * Presents an existing IDeviceModel as an IBusDeviceModel with its own DeviceType of
 * Ethernet_BusDevice_Wrapper_Device. Most members read and write straight through to the wrapped
 * model, so changes made via the wrapper, such as position, size, guids or conflict flags, land on
 * the wrapped device and are seen through any other reference to it. Other members give fixed
 * answers: no address or baudrate parameters, no single virtual connection port, no connector
 * descriptions, an empty default instance name, and false for the controller, HMI, DTM,
 * simulation, soft-motion and expansion-support flags. Apart from the wrapped model it holds only
 * the PropertyChanged handler list, which only the two conflict setters raise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using log4net;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Wrapper class to be used as part of the workaround for the ETHCAT restriction that Ethernet devices are only allowed to connect to an Ethernet bus
    /// </summary>
    public class EthernetBusBusDeviceModelWrapper : IBusDeviceModel, IDeviceModelWithOneExplicitVirtualConnectionPort
    {
        #region Fields
        //the IDeviceModel that has been wrapped
        private readonly IDeviceModel deviceModelToWrap;

        #endregion

        #region Constructor

        //constructor
        public EthernetBusBusDeviceModelWrapper(IDeviceModel deviceModelToWrap)
        {
            //store the IDeviceModel that has been wrapped
            this.deviceModelToWrap = deviceModelToWrap;
        }

        #endregion

        #region IDeviceModelWithOneExplicitVirtualConnectionPort Members

        /// <summary>
        /// Null, so code looking for a single explicit virtual port finds none on the wrapper, even
        /// if the wrapped model lists ports in VirtualConnectionPorts.
        /// </summary>
        public IConnectionPort VirtualConnectionPort
        {
            get { return null; }
        }

        #endregion

        #region IDeviceModel Members

        /// <summary>
        /// A new empty list on every call; adding to it changes nothing on the wrapper or on the
        /// wrapped model.
        /// </summary>
        public ICollection<IParameterElement> AddressParameters
        {
            get 
            {
                List<IParameterElement> addressParameters = new List<IParameterElement>();
                
                //Wrapper has no address parameter

                return addressParameters;

            }
        }

        /// <summary>
        /// Null even when the wrapped device has an address parameter; code that reads it has to
        /// allow for null.
        /// </summary>
        public IParameterValueObject AddressParameter
        {
            get 
            {
                //Wrapper has no address parameter
                return null;
            }
        }

        /// <summary>
        /// Likewise null for the baudrate, whatever the wrapped device holds.
        /// </summary>
        public IParameterValueObject BaudrateParameter
        {
            get 
            {
                //Wrapper has no baudrate parameter
                return null;
            }
        }

        /// <summary>
        /// Same identity as the wrapped device, so lookups by ObjectGuid, such as the matching in
        /// the ASI address dialog's consistency check, treat the wrapper and the wrapped device as
        /// one.
        /// </summary>
        public Guid ObjectGuid
        {
            get { return deviceModelToWrap.ObjectGuid; }
        }

        public System.Windows.Controls.Image DeviceImage
        {
            get { return deviceModelToWrap.DeviceImage; }
        }

        public string OriginalDeviceName
        {
            get { return deviceModelToWrap.OriginalDeviceName; }
        }

        /// <summary>
        /// Empty instead of the wrapped device's default name, while CustomName below still reads
        /// and writes the wrapped device's name.
        /// </summary>
        public string DefaultInstanceName
        {
            get { return string.Empty; }
        }

        public string Vendor
        {
            get { return deviceModelToWrap.Vendor; }
        }

        public string OrderNumber
        {
            get { return deviceModelToWrap.OrderNumber; }
        }

        public string Description
        {
            get { return deviceModelToWrap.Description; }
        }

        public string CustomName
        {
            get { return deviceModelToWrap.CustomName; }
            set { deviceModelToWrap.CustomName = value; }
        }

        public string DeviceVersion
        {
            get { return deviceModelToWrap.DeviceVersion; }
        }

        /// <summary>
        /// Position, ZIndex, Width and Height all write through, so moving or resizing the wrapper
        /// moves or resizes the wrapped device.
        /// </summary>
        public System.Windows.Point Position
        {
            get { return deviceModelToWrap.Position; }
            set { deviceModelToWrap.Position = value; }
        }

        public int ZIndex
        {
            get
            {
                return deviceModelToWrap.ZIndex;
            }
            set
            {
                deviceModelToWrap.ZIndex = value;
            }
        }

        /// <summary>
        /// Parent and child guids come from the wrapped device, so the wrapper sits at the same
        /// place in the device hierarchy.
        /// </summary>
        public Guid ParentObjectGuid
        {
            get { return deviceModelToWrap.ParentObjectGuid; }
        }

        /// <summary>
        /// This and the other guid properties with setters write through to the wrapped model; the
        /// wrapper keeps no copies.
        /// </summary>
        public Guid ExpertIOGuid
        {
            get { return deviceModelToWrap.ExpertIOGuid; }
            set { deviceModelToWrap.ExpertIOGuid = value; }
        }

        public Guid EmbeddedIOGuid
        {
            get { return deviceModelToWrap.EmbeddedIOGuid; }
            set { deviceModelToWrap.EmbeddedIOGuid = value; }
        }
        public Guid EmbeddedAnalogIOGuid
        {
            get { return deviceModelToWrap.EmbeddedAnalogIOGuid; }
            set { deviceModelToWrap.EmbeddedAnalogIOGuid = value; }
        }
        public Guid SoftMotionGeneralGuid
        {
            get { return deviceModelToWrap.SoftMotionGeneralGuid; }
            set { deviceModelToWrap.SoftMotionGeneralGuid = value; }
        }
        /// <summary>
        /// Fixed false even though SoftMotionGeneralGuid and SoftMotionGeneral are forwarded.
        /// </summary>
        public bool HandlesSoftMotionGeneralDevices
        {
            get { return false; }
        }
        public Guid Tm5Guid
        {
            get { return deviceModelToWrap.Tm5Guid; }
            set { deviceModelToWrap.Tm5Guid = value; }
        }

        public Guid LocalConnectorsGuid
        {
            get { return deviceModelToWrap.LocalConnectorsGuid; }
            set { deviceModelToWrap.LocalConnectorsGuid = value; }
        }

        /// <summary>
        /// Collection properties hand out whatever object the wrapped model returns, without
        /// copying, and their setters replace the collection on the wrapped model.
        /// </summary>
        public ObservableCollection<IExpansionModuleDeviceModel> ExpansionModuleDevices
        {
            get { return deviceModelToWrap.ExpansionModuleDevices; }
            set { deviceModelToWrap.ExpansionModuleDevices = value; }
        }

        public double Width
        {
            get { return deviceModelToWrap.Width; }
            set { deviceModelToWrap.Width = value; }
        }

        public double Height
        {
            get { return deviceModelToWrap.Height; }
            set { deviceModelToWrap.Height = value; }
        }

        public ObservableCollection<IConnectionPort> ConnectionPorts
        {
            get { return deviceModelToWrap.ConnectionPorts; }
            set { deviceModelToWrap.ConnectionPorts = value; }
        }

        public Guid[] ChildObjectGuids
        {
            get { return deviceModelToWrap.ChildObjectGuids; }
        }

        public ObservableCollection<IDeviceModel> EmbeddedFunctions
        {
            get { return deviceModelToWrap.EmbeddedFunctions; }
            set { deviceModelToWrap.EmbeddedFunctions = value; }
        }

        public int ProjectHandle
        {
            get { return deviceModelToWrap.ProjectHandle; }
        }

        /// <summary>
        /// Reports the wrapper's own type rather than the wrapped device's, which lets code keyed
        /// on DeviceTypes tell a wrapper from the device it carries.
        /// </summary>
        public GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants.DeviceTypes DeviceType
        {
            get
            {
                return DeviceTypes.Ethernet_BusDevice_Wrapper_Device;
            }
        }

        /// <summary>
        /// The even, odd, virtual and full port sets are the wrapped device's own.
        /// </summary>
        public ICollection<IConnectionPort> EvenConnectionPorts
        {
            get { return deviceModelToWrap.EvenConnectionPorts; }
        }

        public ICollection<IConnectionPort> OddConnectionPorts
        {
            get { return deviceModelToWrap.OddConnectionPorts; }
        }

        public ObservableCollection<IConnectionPort> VirtualConnectionPorts
        {
            get { return deviceModelToWrap.VirtualConnectionPorts; }
        }

        public ICollection<IConnectionPort> AllConnectionPorts
        {
            get { return deviceModelToWrap.AllConnectionPorts; }
        }

        /// <summary>
        /// HitTest and CheckNameIsValid are answered by the wrapped device.
        /// </summary>
        public bool HitTest(IDeviceModel deviceModelToTest)
        {
            return deviceModelToWrap.HitTest(deviceModelToTest);
        }

        public bool CheckNameIsValid(string name)
        {
            return deviceModelToWrap.CheckNameIsValid(name);
        }

        /// <summary>
        /// Online state is read from and written to the wrapped device.
        /// </summary>
        public GardeNor.Frame.Plugin.ViewModel.Commissioning.OnlineState OnlineState
        {
            get { return deviceModelToWrap.OnlineState; }
            set { deviceModelToWrap.OnlineState = value; }
        }

        public Collection<IExplicitAndImplicitConnector> ImplicitConnectors
        {
            get { return deviceModelToWrap.ImplicitConnectors; }
        }

        /// <summary>
        /// The getter reads the wrapped model, so a flag set directly on the wrapped device shows
        /// up here, but only setting it through the wrapper raises PropertyChanged on the wrapper.
        /// </summary>
        public bool HasAddressConflict
        {
            get
            {
                return deviceModelToWrap.HasAddressConflict;
            }

            set
            {
                deviceModelToWrap.HasAddressConflict = value;
                NotifyPropertyChanged("HasAddressConflict");
                // HasSomeConflict is announced too, so bindings to it re-read the wrapped value
                // after either conflict flag changes.
                NotifyPropertyChanged("HasSomeConflict");
            }
        }

        public bool HasPhysicalConflict
        {
            get { return deviceModelToWrap.HasPhysicalConflict; }
            set
            {
                deviceModelToWrap.HasPhysicalConflict = value;
                NotifyPropertyChanged("HasPhysicalConflict");
                NotifyPropertyChanged("HasSomeConflict");
            }
        }

        /// <summary>
        /// Has no setter and no notification of its own; listeners of the wrapper hear about it
        /// only through the two conflict setters above.
        /// </summary>
        public bool HasSomeConflict
        {
            get { return deviceModelToWrap.HasSomeConflict; }
        }

        /// <summary>
        /// Applications and the active application are those of the wrapped device;
        /// SetApplicationAsActive and SetApplicationsAsInactive below also act on it.
        /// </summary>
        public ObservableCollection<IDeviceApplication> DeviceApplications
        {
            get { return deviceModelToWrap.DeviceApplications; }
        }

        public bool HasActiveApplication
        {
            get { return deviceModelToWrap.HasActiveApplication; }
        }

        /// <summary>
        /// Setup and remove enablement write through, so enabling either on the wrapper enables it
        /// on the wrapped device.
        /// </summary>
        public bool IsSetupEnabled
        {
            get
            {
                return deviceModelToWrap.IsSetupEnabled;
            }
            set
            {
                deviceModelToWrap.IsSetupEnabled = value;
            }
        }

        public bool IsRemoveEnabled
        {
            get
            {
                return deviceModelToWrap.IsRemoveEnabled;
            }
            set
            {
                deviceModelToWrap.IsRemoveEnabled = value;
            }
        }

        public bool IsFirmwareLoaderDefined
        {
            get { return deviceModelToWrap.IsFirmwareLoaderDefined; }
            set { deviceModelToWrap.IsFirmwareLoaderDefined = value; }
        }

        public Guid PLCLogicNodeGuid
        {
            get { return deviceModelToWrap.PLCLogicNodeGuid; }
            set { deviceModelToWrap.PLCLogicNodeGuid = value; }
        }

        public ObservableCollection<Guid> HMIApplicationObjectGUIDs
        {
            get { return deviceModelToWrap.HMIApplicationObjectGUIDs; }
        }

        public bool ExpansionModulesExpanderExpanded
        {
            get { return deviceModelToWrap.ExpansionModulesExpanderExpanded; }
            set { deviceModelToWrap.ExpansionModulesExpanderExpanded = value; }
        }

        public Guid M258_ExpansionModules_Manager_Guid
        {
            get 
            { 
                return deviceModelToWrap.M258_ExpansionModules_Manager_Guid; 
            }
            set 
            {
                deviceModelToWrap.M258_ExpansionModules_Manager_Guid = value;
            }
        }

        public ObservableCollection<IDeviceModel> ExpertIOs
        {
            get { return deviceModelToWrap.ExpertIOs; }
            set { deviceModelToWrap.ExpertIOs = value; }
        }

        public ObservableCollection<IDeviceModel> EmbeddedIOs
        {
            get { return deviceModelToWrap.EmbeddedIOs; }
            set { deviceModelToWrap.EmbeddedIOs = value; }
        }
        public ObservableCollection<IDeviceModel> TM5
        {
            get { return deviceModelToWrap.TM5; }
            set { deviceModelToWrap.TM5 = value; }
        }
        public ObservableCollection<IDeviceModel> SoftMotionGeneral
        {
            get { return deviceModelToWrap.SoftMotionGeneral; }
            set { deviceModelToWrap.SoftMotionGeneral = value; }
        }
        public ObservableCollection<IInterfaceBusConnector> InterfaceBusConnectors
        {
            get { return deviceModelToWrap.InterfaceBusConnectors; }
            set { deviceModelToWrap.InterfaceBusConnectors = value; }
        }

        public ObservableCollection<IDeviceModel> LocalConnectorDevices
        {
            get { return deviceModelToWrap.LocalConnectorDevices; }
            set { deviceModelToWrap.LocalConnectorDevices = value; }
        }

        /// <summary>
        /// Turning off physical or protocol checks through the wrapper turns them off on the
        /// wrapped device.
        /// </summary>
        public bool PhysicalConsistencyChecksDisabled
        {
            get { return deviceModelToWrap.PhysicalConsistencyChecksDisabled; }
            set { deviceModelToWrap.PhysicalConsistencyChecksDisabled = value; }
        }

        public bool ProtocolConsistencyChecksDisabled
        {
            get { return deviceModelToWrap.ProtocolConsistencyChecksDisabled; }
            set { deviceModelToWrap.ProtocolConsistencyChecksDisabled = value; }
        }

        public string NameOfActiveApplication
        {
            get { return deviceModelToWrap.NameOfActiveApplication; }
        }

        public bool IsVersionUpdateable
        {
            get { return deviceModelToWrap.IsVersionUpdateable; }
        }

        public bool IsDeviceChangeable
        {
            get { return deviceModelToWrap.IsDeviceChangeable; }
        }

        public bool IsOldVersion
        {
            get { return deviceModelToWrap.IsOldVersion; }
        }

        public string DeviceId
        {
            get { return deviceModelToWrap.DeviceId; }
        }

        public int Index
        {
            get { return deviceModelToWrap.Index; }
        }

        public System.ComponentModel.ICollectionView ExpansionModuleDevicesCollectionView
        {
            get { return deviceModelToWrap.ExpansionModuleDevicesCollectionView; }
        }
        
        /// <summary>
        /// return specific parameter used by commissioning 
        /// </summary>
        /// <param name="parameterId">id of parameter</param>
        /// <param name="connectorInterfacesInterfaceNames">passed on to the wrapped device model</param>
        /// <returns>parameter</returns>
        public IParameterElement GetSpecificParameter(ParameterIDs parameterId, string[] connectorInterfacesInterfaceNames)
        {
            return deviceModelToWrap.GetSpecificParameter(parameterId, connectorInterfacesInterfaceNames);
        }

        /// <summary>
        /// The CoDeSys device is attached to the wrapped model; the wrapper holds no device
        /// reference of its own.
        /// </summary>
        public void SetCoDeSysDevice(IDevice coDeSysDevice)
        {
            deviceModelToWrap.SetCoDeSysDevice(coDeSysDevice);
        }

        public List<object> GetUnderlyingConnections(CustomCanvas canvas, Type type)
        {
            return deviceModelToWrap.GetUnderlyingConnections(canvas, type);
        }

        
        public void SetApplicationAsActive(IDeviceApplication application)
        {
            deviceModelToWrap.SetApplicationAsActive(application);
        }
        public void SetApplicationsAsInactive()
        {
            deviceModelToWrap.SetApplicationsAsInactive();
        }
        /// <summary>
        /// UpdateVersion and ChangeDevice act on the wrapped device, and IsVersionUpdateable,
        /// IsDeviceChangeable and IsOldVersion above report its state.
        /// </summary>
        public void UpdateVersion()
        {
            deviceModelToWrap.UpdateVersion();
        }

        public void ChangeDevice()
        {
            deviceModelToWrap.ChangeDevice();
        }

        /// <summary>
        /// Fixed false whatever the wrapped device is; the same holds for the HMI, DTM and
        /// simulation flags that follow.
        /// </summary>
        public bool IsControllerDevice
        {
            get
            {
                return false;
            }
        }

        public bool IsHMIDevice
        {
            get
            {
                return false;
            }
        }

        public bool IsDTMDevice
        {
            get
            {
                return false;
            }
        }

        public bool IsInSimulationMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reports no expansion support, although ExpansionModuleDevices and its collection view
        /// still expose the wrapped device's modules.
        /// </summary>
        public bool SupportsExpansionModules
        {
            get
            {
                return false;
            }
        }

        public bool SupportsFurtherExpansionModules
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Null rather than an empty list, so callers iterating it must check for null first.
        /// </summary>
        public List<IConnectorDescription> ConnectorDescriptions
        {
            get { return null; }
        }

        /// <summary>
        /// Does nothing: descriptions given to the wrapper are dropped and the wrapped device's
        /// list is untouched; ClearConnectorDescriptions below likewise changes nothing.
        /// </summary>
        public void AddConnectorDescription(IConnectorDescription connectorDescription)
        {
        }

        public void ClearConnectorDescriptions()
        {
        }


        #endregion

        #region INotifyPropertyChanged Members

        //member storing the PropertyChangedEventHandler
        private PropertyChangedEventHandler propertyChangedHandler;

        //Handler for notifying the UI
        protected void NotifyPropertyChanged(String info)
        {
            //if handler is not null call the handler
            if (propertyChangedHandler != null)
            {
                // The wrapper is passed as sender, so listeners see the wrapper, not the wrapped
                // device, as the source.
                propertyChangedHandler(this, new PropertyChangedEventArgs(info));
            }
        }

        //event used by the UI
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are kept in propertyChangedHandler; the wrapper does not subscribe to the
            // wrapped model's own notifications, so changes made elsewhere to the wrapped device
            // are not relayed to them.
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }
        #endregion

    }
}
