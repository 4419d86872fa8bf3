/*
 * Wraps an existing device model so it acts as a Profibus bus device while keeping that model's
 * state. Almost every member reads from or writes through to the wrapped model, so the two stay
 * one object in effect. The wrapper adds the bus-specific address and baud-rate parameters, which
 * it fetches through GetSpecificParameter. It fixes the device type, the role flags and the
 * default instance name to constant values, and keeps its own empty connector descriptions. It
 * raises PropertyChanged only from its two conflict setters, and only to its own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
  public class ProfibusBusDeviceModelWrapper : IBusDeviceModel
  {
    #region instance variables

    /// <summary>
    /// The one source of nearly all state and behavior. It is set once in the constructor and never
    /// replaced.
    /// </summary>
    private readonly IDeviceModel deviceModelToWrap;
    #endregion
    /// <summary>
    /// The argument is stored as given. Every delegating member dereferences it, so any use of the
    /// wrapper needs a non-null model.
    /// </summary>
    public ProfibusBusDeviceModelWrapper( IDeviceModel deviceModelToWrap )
    {
      this.deviceModelToWrap = deviceModelToWrap;
    }

    #region IDeviceModelWithOneExplicitVirtualConnectionPort
    /// <summary>
    /// No virtual port is exposed here, even though the wrapped model's VirtualConnectionPorts
    /// collection is passed through further down.
    /// </summary>
    public IConnectionPort VirtualConnectionPort
    {
      get
      { 
        return null;
      }
    }
    #endregion

    #region IBusDeviceModel

    /// <summary>
    /// Builds a new one-element list on each read, holding the station-address parameter from the
    /// "Zallanex.Mxxx.PCI" connector interface. If the lookup returns null, the list holds that
    /// null as its one element.
    /// </summary>
    public ICollection<IParameterElement> AddressParameters
    {
      get
      {
        return new List<IParameterElement> { GetSpecificParameter(ParameterIDs.Profibus_Station_Address, new[] { "Zallanex.Mxxx.PCI" }) };
      }
    }

    /// <summary>
    /// First() cannot throw here because AddressParameters always has exactly one element. The
    /// result is whatever the station-address lookup returned, possibly null.
    /// </summary>
    public IParameterValueObject AddressParameter
    {
      get
      {
        return AddressParameters.First();
      }
    }

    /// <summary>
    /// Uses the same connector interface name as the address lookup, but asks for the baud-rate
    /// parameter ID instead.
    /// </summary>
    public IParameterValueObject BaudrateParameter
    {
      get
      {
        return GetSpecificParameter(ParameterIDs.Profibus_Baud_Rate, new[] { "Zallanex.Mxxx.PCI" });
      }
    }

    #endregion

    #region IDeviceModel

    #region IDeviceInformation
    /// <summary>
    /// The identity members below forward to the wrapped model. DefaultInstanceName is the one
    /// exception.
    /// </summary>
    public Guid ObjectGuid { get { return deviceModelToWrap.ObjectGuid; } }

    public Image DeviceImage { get { return deviceModelToWrap.DeviceImage; } }

    public string OriginalDeviceName { get { return deviceModelToWrap.OriginalDeviceName; } }
    /// <summary>
    /// Always empty, whatever default instance name the wrapped model holds.
    /// </summary>
    public string DefaultInstanceName { get { return string.Empty; } }

    public string Vendor { get { return deviceModelToWrap.Vendor; } }

    public string OrderNumber { get { return deviceModelToWrap.OrderNumber; } }

    public string Description { get { return deviceModelToWrap.Description; } }

    public string CustomName
    {
      get { return deviceModelToWrap.CustomName; }
      set { deviceModelToWrap.CustomName = value; }
    }

    public string DeviceVersion { get { return deviceModelToWrap.DeviceVersion; } }
    #endregion IDeviceInformation

    /// <summary>
    /// Setters such as this one write straight into the wrapped model. Other holders of that model
    /// see the change, and the wrapper raises no PropertyChanged for it.
    /// </summary>
    public Point Position
    {
      get { return deviceModelToWrap.Position; }
      set { deviceModelToWrap.Position = value; }
    }

    public int ZIndex
    {
      get { return deviceModelToWrap.ZIndex; }
      set { deviceModelToWrap.ZIndex = value; }
    }

    public Guid ParentObjectGuid { get { return deviceModelToWrap.ParentObjectGuid; } }

    public Guid EmbeddedIOGuid
    {
      get { return deviceModelToWrap.EmbeddedIOGuid; }
      set { deviceModelToWrap.EmbeddedIOGuid = value; }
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

    public bool HandlesSoftMotionGeneralDevices { get { return deviceModelToWrap.HandlesSoftMotionGeneralDevices; } }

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

    public Guid[] ChildObjectGuids { get { return deviceModelToWrap.ChildObjectGuids; } }

    public ObservableCollection<IDeviceModel> EmbeddedFunctions
    {
      get { return deviceModelToWrap.EmbeddedFunctions; }
      set { deviceModelToWrap.EmbeddedFunctions = value; }
    }

    public int ProjectHandle { get { return deviceModelToWrap.ProjectHandle; } }

    /// <summary>
    /// This constant is what marks the wrapper as a Profibus bus device. It does not depend on the
    /// wrapped model's own DeviceType.
    /// </summary>
    public DeviceTypes DeviceType { get { return DeviceTypes.NonCoDeSys_Profibus_Bus_Device; } }

    public ICollection<IConnectionPort> EvenConnectionPorts { get { return deviceModelToWrap.EvenConnectionPorts; } }

    public ICollection<IConnectionPort> OddConnectionPorts { get { return deviceModelToWrap.OddConnectionPorts; } }

    public ObservableCollection<IConnectionPort> VirtualConnectionPorts { get { return deviceModelToWrap.VirtualConnectionPorts; } }

    public ICollection<IConnectionPort> AllConnectionPorts { get { return deviceModelToWrap.AllConnectionPorts; } }

    public bool HitTest( IDeviceModel deviceModelToTest )
    {
      return deviceModelToWrap.HitTest( deviceModelToTest );
    }

    public bool CheckNameIsValid( string name )
    {
      return deviceModelToWrap.CheckNameIsValid( name );
    }

    public OnlineState OnlineState
    {
      get { return deviceModelToWrap.OnlineState; }
      set { deviceModelToWrap.OnlineState = value; }
    }

    public Collection<IExplicitAndImplicitConnector> ImplicitConnectors { get { return deviceModelToWrap.ImplicitConnectors; } }

    /// <summary>
    /// The getter reads the wrapped model. The setter writes there and then notifies on this
    /// wrapper, so bindings to the wrapper refresh.
    /// </summary>
    public bool HasAddressConflict
    {
      get { return deviceModelToWrap.HasAddressConflict; }
      set
      {
        deviceModelToWrap.HasAddressConflict = value;

        // notify that the value has changed
        NotifyPropertyChanged( "HasAddressConflict" );
        // HasSomeConflict is read from the wrapped model and has no setter of its own. Raising it
        // here is what makes listeners re-read the combined flag after either conflict flag
        // changes.
        NotifyPropertyChanged( "HasSomeConflict" );
      }
    }

    /// <summary>
    /// Works like HasAddressConflict. A change made directly on the wrapped model, and not through
    /// this setter, raises nothing on the wrapper.
    /// </summary>
    public bool HasPhysicalConflict
    {
      get { return deviceModelToWrap.HasPhysicalConflict; }
      set
      {
        deviceModelToWrap.HasPhysicalConflict = value;

        // notify that the value has changed
        NotifyPropertyChanged( "HasPhysicalConflict" );
        NotifyPropertyChanged( "HasSomeConflict" );
      }
    }

    /// <summary>
    /// Delegated as is. This wrapper does not combine the two conflict flags itself.
    /// </summary>
    public bool HasSomeConflict { get { return deviceModelToWrap.HasSomeConflict; } }

    public ObservableCollection<IDeviceApplication> DeviceApplications { get { return deviceModelToWrap.DeviceApplications; } }

    public bool HasActiveApplication { get { return deviceModelToWrap.HasActiveApplication; } }

    public bool IsSetupEnabled
    {
      get { return deviceModelToWrap.IsSetupEnabled; }
      set { deviceModelToWrap.IsSetupEnabled = value; }
    }

    public bool IsRemoveEnabled
    {
      get { return deviceModelToWrap.IsRemoveEnabled; }
      set { deviceModelToWrap.IsRemoveEnabled = value; }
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

    public ObservableCollection<Guid> HMIApplicationObjectGUIDs { get { return deviceModelToWrap.HMIApplicationObjectGUIDs; } }

    public bool ExpansionModulesExpanderExpanded
    {
      get { return deviceModelToWrap.ExpansionModulesExpanderExpanded; }
      set { deviceModelToWrap.ExpansionModulesExpanderExpanded = value; }
    }

    public Guid M258_ExpansionModules_Manager_Guid
    {
      get { return deviceModelToWrap.M258_ExpansionModules_Manager_Guid; }
      set { deviceModelToWrap.M258_ExpansionModules_Manager_Guid = value; }
    }

    public Guid ExpertIOGuid
    {
      get { return deviceModelToWrap.ExpertIOGuid; }
      set { deviceModelToWrap.ExpertIOGuid = value; }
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
    public string NameOfActiveApplication { get { return deviceModelToWrap.NameOfActiveApplication; } }

    public bool IsVersionUpdateable { get { return deviceModelToWrap.IsVersionUpdateable; } }
    public bool IsDeviceChangeable { get { return deviceModelToWrap.IsDeviceChangeable; } }
    public bool IsOldVersion { get { return deviceModelToWrap.IsOldVersion; } }

    public string DeviceId { get { return deviceModelToWrap.DeviceId; } }
    public int Index { get { return deviceModelToWrap.Index; } }
    public ICollectionView ExpansionModuleDevicesCollectionView { get { return deviceModelToWrap.ExpansionModuleDevicesCollectionView; } }
    /// <summary>
    /// The address and baud-rate members above also resolve through here, so their results depend
    /// wholly on the wrapped model's parameter lookup.
    /// </summary>
    public IParameterElement GetSpecificParameter( ParameterIDs parameterId, string[] connectorInterfacesInterfaceNames )
    {
      return deviceModelToWrap.GetSpecificParameter( parameterId, connectorInterfacesInterfaceNames );
    }

    /// <summary>
    /// Binding the wrapped model to a device also changes what the address and baud-rate members
    /// return, since those read through the same model.
    /// </summary>
    public void SetCoDeSysDevice( IDevice coDeSysDevice )
    {
      deviceModelToWrap.SetCoDeSysDevice( coDeSysDevice );
    }

    public List<object> GetUnderlyingConnections( CustomCanvas canvas, Type type )
    {
      return deviceModelToWrap.GetUnderlyingConnections( canvas, type );
    }

    public void SetApplicationAsActive( IDeviceApplication application )
    {
      deviceModelToWrap.SetApplicationAsActive( application );
    }

    public void SetApplicationsAsInactive()
    {
      deviceModelToWrap.SetApplicationsAsInactive();
    }

    public void UpdateVersion()
    {
      deviceModelToWrap.UpdateVersion();
    }

    public void ChangeDevice()
    {
      deviceModelToWrap.ChangeDevice();
    }

    /// <summary>
    /// These role and capability flags are fixed to false, whatever the wrapped model reports.
    /// </summary>
    public bool IsControllerDevice { get { return false; } }
    public bool IsHMIDevice { get { return false; } }
    public bool IsDTMDevice { get { return false; } }

    public bool IsInSimulationMode { get { return false; } }

    public bool SupportsExpansionModules { get { return false; } }

    public bool SupportsFurtherExpansionModules { get { return false; } }
    #region IDeviceModelWithConnectorsDescription

    /// <summary>
    /// Returns a new empty list on every read. Items added to the returned list are lost at the
    /// next read.
    /// </summary>
    public List<IConnectorDescription> ConnectorDescriptions { get { return new List<IConnectorDescription>(); } }
    /// <summary>
    /// Does nothing. Descriptions passed in are not kept, so ConnectorDescriptions stays empty.
    /// </summary>
    public void AddConnectorDescription( IConnectorDescription connectorDescription )
    {
    }

    /// <summary>
    /// Also does nothing, since no descriptions are ever stored.
    /// </summary>
    public void ClearConnectorDescriptions()
    {
    }

    #endregion IDeviceModelWithConnectorsDescription

    #endregion IDeviceModel

    #region INotifyPropertyChanged Members

    /// <summary>
    /// A delegate field that belongs to this wrapper alone. Subscribers to the wrapper are not
    /// attached to the wrapped model's notifications.
    /// </summary>
    private PropertyChangedEventHandler propertyChangedEvent;

    /// <summary>
    /// Does nothing when no handler is subscribed. Otherwise it calls every subscriber with the
    /// wrapper, not the wrapped model, as sender.
    /// </summary>
    protected void NotifyPropertyChanged( string info )
    {
      if ( propertyChangedEvent != null )
      {
        propertyChangedEvent( this, new PropertyChangedEventArgs( info ) );
      }
    }

    /// <summary>
    /// Explicit accessors route subscriptions into the private delegate field, which
    /// NotifyPropertyChanged invokes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add { propertyChangedEvent += value; }
      remove { propertyChangedEvent -= value; }
    }

    #endregion
  }
}
