using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Controls.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// View model of the machine configuration canvas: it places devices, creates connections and
	/// checks buses for conflicts.
	/// </summary>
	public interface IMachineConfigurationModel : IProvidingDeviceInformation
	{
		IProjectModel GetProjectModel { get; }

		/// <summary>
		/// Every item drawn on the canvas, meaning devices, buses and connections.
		/// </summary>
		ObservableCollection<IMachineConfigurationItem> GenericItemsCollection { get; }

		bool IsEditable { get; set; }

		bool IsOnlineState { get; set; }

		IOnlineService GetOnlineService { get; }

		bool IsMachineConfigurationEmpty { get; }

		IDeviceModel SelectedDeviceModel { get; }

		#region methods

		IDeviceModel AddDeviceToProject(IDeviceInformation metaDevice, Point position);

		bool RemoveDeviceModelFromProject(IDeviceModel deviceModel);

		void PersistMachineLayout(bool allowSetDirty);

		void CheckAndCorrectDeviceModelPosition(IDeviceModel deviceModelToCheck);

		bool CheckAndChangeDeviceName(string newDeviceName, IDeviceModel selectedDeviceModel);

		/// <summary>
		/// When centerOrigin is set, the layout origin is centred in the view on initialisation.
		/// </summary>
		void InitConfigurationModel(bool centerOrigin);

		IDeviceModel AddNewObject(IMetaDevice deviceToAdd, Guid contextGuid);

		void AddConnectionModel(IConnectionModel connectionModel);

		Guid OpenAddObjectDialog(Guid objectGuid, string dialogTitle, bool showNewGUIspecificDevices);

		Guid GetContextGuidForAddExpansionModule(IDeviceModel deviceModel);

		/// <summary>
		/// Renders the canvas into an image and stores it with the project.
		/// </summary>
		void PersistMachineLayoutImage(Canvas controlToRender, bool allowSetDirty);

		/// <summary>
		/// isBottomConnector picks the side of the device port at which the bus is attached.
		/// </summary>
		void AddNetworkBusObject(INetworkBus networkBus, IConnectionPort connectorPosition, bool isBottomConnector);

		void AddExistingDeviceModelToConfiguration(IDeviceModel deviceModel, Point position, bool deviceModelCanBePlacedOnConnectionLines);

		void ConsistencyCheckBusConnections();

		/// <summary>
		/// Returns each bus device with a clashing address, mapped to the parameter that clashes.
		/// The overload without a device list first collects the connected bus objects itself.
		/// </summary>
		Dictionary<IBusDeviceModel, IParameterValueObject> ConsistencyCheckBusAddressConfiguration(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects);

		Dictionary<IBusDeviceModel, IParameterValueObject> ConsistencyCheckBusAddressConfiguration(INetworkBus networkBus);

		/// <summary>
		/// When resetHasConflictFlags is set, earlier conflict flags on the devices are cleared
		/// before the check runs.
		/// </summary>
		Dictionary<IBusDeviceModel, IParameterValueObject> ConsistencyCheckBaudRateConfiguration(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects, bool resetHasConflictFlags);

		Dictionary<IBusDeviceModel, IParameterValueObject> ConsistencyCheckBaudRateConfiguration(INetworkBus networkBus, bool resetHasConflictFlags);

		ICollection<IBusDeviceModel> GetConnectedBusObjects(INetworkBus networkBus);

		/// <summary>
		/// Runs the connection, address and baud rate checks for the whole configuration.
		/// </summary>
		void DoAllConsistencyChecks();

		void ConsistencyCheckConnectionModel(IConnectionModel connectionModel);

		/// <summary>
		/// Tries to clear address conflicts by reassigning addresses; returns whether this
		/// succeeded.
		/// </summary>
		bool TryToFixNetworkBusAddressSettings(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects);

		bool TryToFixNetworkBusAddressSettings(INetworkBus networkBus);

		/// <summary>
		/// Tries to bring every device on the bus to a common baud rate; returns whether this
		/// succeeded.
		/// </summary>
		bool TryToFixNetworkBaudRateSettings(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects);

		bool TryToFixNetworkBaudRateSettings(INetworkBus networkBus);

		void AddExistingDeviceModelToNetworkBusAndConfiguration(INetworkBus networkBus, Guid addedDeviceGUID, bool deviceCanBePlacedOnConnectionLines);

		IDeviceModel AddExistingDeviceModelToConfiguration(IDeviceModel parentDevice, Guid addedDeviceGUID);

		void RemoveConnectionModel(IConnectionPort connectionPort);

		void ReinitSingleDeviceModel(IDeviceModel deviceModel);

		void SelectNodeInDevicesStructuredView(Guid objectGuid);

		void BringVijeoDesignerIntoFront(IDeviceModel hmiDeviceModel);

		void RemoveAllBusConnectionModels(INetworkBus networkBus);

		/// <summary>
		/// Removing a connection may also remove the bus device and the virtual bus ports that
		/// belong to it.
		/// </summary>
		void RemoveConnectionModelAndPossibleBusDeviceAndVirtualBusPortsFromConfiguration(IConnectionModel connectionModel);

		void UpdateFirmware(IDeviceModel deviceModel);

		void UpdateFirmware(IFirmwareLoaderIdentification firmwareLoaderIdentification);

		/// <summary>
		/// The three methods below change whether the expansion modules are shown; Restore brings
		/// back each device's saved state.
		/// </summary>
		void CollapseAllExpansionModules();

		void RestoreAllExpansionModules();

		void ExpandAllExpansionModules();

		void RestoreDeviceModelExpansionModulesExpandedState(IDeviceModel deviceModel);

		IConnectionPort GetNetworkBusConnectionPort(INetworkBus networkBus);

		void TryToAssignValidAddressToBusDevice(INetworkBus networkBus, IBusDeviceModel busDeviceModel);

		/// <summary>
		/// Either out parameter may be null if that end of the connection is not a device.
		/// </summary>
		void GetStartAndEndDeviceOfConnectionModel(IConnectionModel connectionModel, out IDeviceModel startDevice, out IDeviceModel endDevice);

		void OpenDefaultEditorInClassicView(Guid objectGuidToOpenDefaultEditorFor);

		void DoAllNetworkBusConsistencyChecks(INetworkBus networkBus);

		void ConsistencyCheckAllNetworkBusConnectionModels(INetworkBus networkBus);

		/// <summary>
		/// Finds the connector of the base device under which the bus device sits in the tree.
		/// </summary>
		IConnectionPort GetBaseDeviceConnectorBusDeviceIsChildOf(IBusDeviceModel busDeviceModel, INetworkBus networkBus);

		void AddExpansionModule(IDeviceModel contextDeviceModel, IDeviceModel addedDeviceModel);

        void SetActiveApplicationInProject(IDeviceApplication application);

        Guid OpenClassicAddObjectDialog(Guid objectGuid, string dialogTitle);

		void SelectDeviceModelAndUpdateInformationView(IDeviceModel deviceModel);

		void UnselectSelectedDeviceModel();

		void TryToSelectDevice(Guid deviceGuid);

		/// <summary>
		/// Recomputes the drawn paths of the given connections.
		/// </summary>
		void Route(IEnumerable<IConnectionModel> connectionModels);

		#region DTM support

		/// <summary>
		/// Convenienve function to get firmware loaders from a device model.
		/// </summary>
		/// <param name="deviceModel">The device model which firmware loaders should be updated.</param>
		IFirmwareLoaderIdentification[] GetFirmwareLoaders(IDeviceModel deviceModel);

		/// <summary>
		/// Check if DTM check action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM check action is enabled, false otherwise.</returns>
		bool DTMCheckEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Check if DTM standard functions are enabled.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM actions are enabled, false otherwise.</returns>
		bool DTMStandardFunctionsEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Gets all available standard DTM functions for a device.
		/// <param name="deviceModel">Device to get information for.</param>
		/// </summary>
		/// <returns>List of available functions.</returns>
		List<string> GetDTMStandardFunctionsList(IDeviceModel deviceModel);

		/// <summary>
		/// Executes a DTM standard function.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		/// <param name="function">Name of the function to execute.</param>
		void DTMExecuteStandardFunction(IDeviceModel deviceModel, string function);

		/// <summary>
		/// Check if DTM additional functions are enabled.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM actions are enabled, false otherwise.</returns>
		bool DTMAdditionalFunctionsEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Gets all available additional DTM functions for a device.
		/// <param name="deviceModel">Device to get information for.</param>
		/// </summary>
		/// <returns>List of available functions.</returns>
		List<string> GetDTMAdditionalFunctionsList(IDeviceModel deviceModel);

		/// <summary>
		/// Executes a DTM additional function.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		/// <param name="function">Name of the function to execute.</param>
		void DTMExecuteAdditionalFunction(IDeviceModel deviceModel, string function);

		/// <summary>
		/// Check if show documentation action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if show documentation action is enabled, false otherwise.</returns>
		bool DTMShowDocumentationEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Gets all available device documentation.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>List of available documents.</returns>
		List<string> GetDTMDocumentList(IDeviceModel deviceModel);

		/// <summary>
		/// Show document to user.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		/// <param name="document">Name of the document to show.</param>
		void DTMShowDocumentation(IDeviceModel deviceModel, string document);

		/// <summary>
		/// Export device parameters to a file.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void DTMExport(IDeviceModel deviceModel);

		/// <summary>
		/// Check if export action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM export action is enabled, false otherwise.</returns>
		bool DTMExportEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Import device parameters to from file.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void DTMImport(IDeviceModel deviceModel);

		/// <summary>
		/// Check if import action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM import action is enabled, false otherwise.</returns>
		bool DTMImportEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Check device instances.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void DTMCheckInstances(IDeviceModel deviceModel);

		/// <summary>
		/// Check if check instances action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM check instances action is enabled, false otherwise.</returns>
		bool DTMCheckInstancesEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Change device instances to online mode.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void SetDTMInOnlineMode(IDeviceModel deviceModel);

		/// <summary>
		/// Check if DTM go online action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM go online action is enabled, false otherwise.</returns>
		bool DTMGoOnlineEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Change device instances to offline mode.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void SetDTMInOfflineMode(IDeviceModel deviceModel);

		/// <summary>
		/// Check if DTM go offline action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM go offline action is enabled, false otherwise.</returns>
		bool DTMGoOfflineEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Download DTM child parameters to device.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void DownloadDTMChildParameters(IDeviceModel deviceModel);

		/// <summary>
		/// Check if child parameter download action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM child parameter download action is enabled, false otherwise.</returns>
		bool DTMChildParameterDownloadEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Download device parameters to device.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void DownloadDTMParameters(IDeviceModel deviceModel);

		/// <summary>
		/// Check if DTM parameter download action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM parameter download action is enabled, false otherwise.</returns>
		bool DTMParameterDownloadEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Upload device parameters.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void UploadDTMParameters(IDeviceModel deviceModel);

		/// <summary>
		/// Check if DTM parameter upload action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM parameter upload action is enabled, false otherwise.</returns>
		bool DTMParameterUploadEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// Cancel device parameters transfer.
		/// </summary>
		/// <param name="deviceModel">Device to perform action for.</param>
		void CancelDTMParametersTransfer(IDeviceModel deviceModel);

		/// <summary>
		/// Check if DTM cancel parameter transfer action is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if DTM cancel parameter transfer action is enabled, false otherwise.</returns>
		bool DTMCancelParameterTransferEnabled(IDeviceModel deviceModel);
        
		/// <summary>
		/// Check if rename is enabled or not.
		/// </summary>
		/// <param name="deviceModel">Device to get information for.</param>
		/// <returns>True if rename is enabled, false otherwise.</returns>
		bool CheckIfRenameIsPossible(IDeviceModel deviceModel);

		#endregion

		#endregion
	}
}
