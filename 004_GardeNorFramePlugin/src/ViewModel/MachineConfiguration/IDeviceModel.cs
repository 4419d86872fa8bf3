/*
 * Declares the full view-model contract for a device on the machine canvas, combining device
 * information and configuration-item behaviour. It adds size, connection ports, parent and child
 * Guids, conflict flags, application state, and many Guid and collection pairs for sub-device
 * groups such as expansion modules, expert IOs, embedded IOs, TM5 and soft motion. The
 * expansion-module, single-virtual-port, bus and port-manager interfaces shown here all derive
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	public interface IDeviceModel : IDeviceInformation, IMachineConfigurationItem
	{
		#region properties
		Guid ParentObjectGuid { get; }

		ObservableCollection<IExpansionModuleDeviceModel> ExpansionModuleDevices { get; set; }

		double Width { get; set; }

		double Height { get; set; }

		ObservableCollection<IConnectionPort> ConnectionPorts { get; set; }

		Guid[] ChildObjectGuids { get; }

		ObservableCollection<IDeviceModel> EmbeddedFunctions { get; set; }

		int ProjectHandle { get; }

		DeviceTypes DeviceType { get; }

		/// <summary>
		/// The even, odd, virtual and combined port collections are get-only, so ConnectionPorts is
		/// the only port collection that can be replaced as a whole.
		/// </summary>
		ICollection<IConnectionPort> EvenConnectionPorts { get; }

		ICollection<IConnectionPort> OddConnectionPorts { get; }

	    ObservableCollection<IConnectionPort> VirtualConnectionPorts { get; }

	    ICollection<IConnectionPort> AllConnectionPorts { get; }

		/// <summary>
		/// Compares this model with another device model and returns a bool, leaving the caller to
		/// decide how to react.
		/// </summary>
		bool HitTest(IDeviceModel deviceModelToTest);

		bool CheckNameIsValid(string name);

		OnlineState OnlineState { get; set; }

		Collection<IExplicitAndImplicitConnector> ImplicitConnectors { get; }

		bool HasAddressConflict { get; set; }

		bool HasPhysicalConflict { get; set; }

		/// <summary>
		/// Get-only, unlike the settable address and physical conflict flags, so it cannot be
		/// assigned through this interface.
		/// </summary>
		bool HasSomeConflict { get; }

		ObservableCollection<IDeviceApplication> DeviceApplications { get; }

		/// <summary>
		/// Get-only; SetApplicationAsActive and SetApplicationsAsInactive are the methods this
		/// interface offers for changing application activity.
		/// </summary>
		bool HasActiveApplication { get; }

		bool IsSetupEnabled { get; set; }

		bool IsRemoveEnabled { get; set; }

		bool IsFirmwareLoaderDefined { get; set; }

		Guid PLCLogicNodeGuid { get; set; }

		ObservableCollection<Guid> HMIApplicationObjectGUIDs { get; }

		bool ExpansionModulesExpanderExpanded { get; set; }

		Guid M258_ExpansionModules_Manager_Guid { get; set; }

		Guid ExpertIOGuid { get; set; }

		Guid EmbeddedIOGuid { get; set; }

		Guid Tm5Guid { get; set; }

		Guid LocalConnectorsGuid { get; set; }

		Guid EmbeddedAnalogIOGuid { get; set; }

        Guid SoftMotionGeneralGuid { get; set; }

        bool HandlesSoftMotionGeneralDevices { get; }

		ObservableCollection<IDeviceModel> ExpertIOs { get; set; }

		ObservableCollection<IDeviceModel> EmbeddedIOs { get; set; }

		ObservableCollection<IDeviceModel> TM5 { get; set; }

        ObservableCollection<IDeviceModel> SoftMotionGeneral { get; set; }

		ObservableCollection<IInterfaceBusConnector> InterfaceBusConnectors { get; set; }

		ObservableCollection<IDeviceModel> LocalConnectorDevices { get; set; }

		bool PhysicalConsistencyChecksDisabled { get; set; }

		bool ProtocolConsistencyChecksDisabled { get; set; }

		string NameOfActiveApplication { get; }

		bool IsVersionUpdateable { get; }

		bool IsDeviceChangeable { get; }

		bool IsOldVersion { get; }

	    string DeviceId { get; }

		#endregion

		#region methods

        

	    int Index { get; }

	    ICollectionView ExpansionModuleDevicesCollectionView { get; }

		/// <summary>
		/// Finds a parameter by its ParameterIDs value, given a set of connector interface names.
		/// </summary>
		IParameterElement GetSpecificParameter(ParameterIDs parameterId, string[] connectorInterfacesInterfaceNames);

		void SetCoDeSysDevice(IDevice coDeSysDevice);

		/// <summary>
		/// Returns untyped objects found on the given canvas for the given Type, so callers must
		/// cast each result.
		/// </summary>
		List<object> GetUnderlyingConnections(Controls.Common.CustomCanvas canvas, Type type);

		void SetApplicationAsActive(IDeviceApplication application);

		void SetApplicationsAsInactive();

		void UpdateVersion();

		void ChangeDevice();

		bool IsDTMDevice { get; }

		bool IsInSimulationMode { get; }

		bool SupportsExpansionModules { get; }

		bool SupportsFurtherExpansionModules { get; }

		/// <summary>
		/// The list is get-only; the add and clear methods below are the interface's own operations
		/// on it.
		/// </summary>
		List<IConnectorDescription> ConnectorDescriptions { get; }

		void AddConnectorDescription(IConnectorDescription connectorDescription);

		void ClearConnectorDescriptions();
		#endregion
	}
}
