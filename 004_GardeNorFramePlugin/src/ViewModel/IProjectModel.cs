/*
 * Declares the project-level view-model contract. It exposes the project, an observable collection
 * of device models, the layout manager, the connection models, a CoDeSys service and the
 * non-visible buses. It also offers device creation, lookup by Guid, removal, layout persistence,
 * expansion-module handling and dialog entry points, with most lookups and actions keyed by object
 * Guid.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;

using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel
{
	public interface IProjectModel
	{
		#region properties

		IProject Project { get; }

		ObservableCollection<IDeviceModel> Devices { get; }

		IMachineLayoutManager Layout { get; }

		IList<IConnectionModel> ConnectionModels { get; }

		ICoDeSysService CoDeSysService { get; }

		ObservableCollection<INetworkBus> NonVisibleBusDevices { get; }

		#endregion

		#region methods

		bool Remove(IDeviceModel model);		
		IDeviceModel CreateNewDevice(IMetaDevice metaDevice);
		void PersistMachineModelLayout(List<IMachineConfigurationItem> param, bool allowSetDirty);
		/// <summary>
		/// Receives the device and connection lists together with the model to check, so the
		/// position of the model can be compared against the others; the bool states whether
		/// placement on connection lines is allowed.
		/// </summary>
		void CheckAndCorrectDeviceModelPosition(IEnumerable<IDeviceModel> devicesList, IDeviceModel deviceModel, bool deviceCanBePlacedOnConnectionLines, IEnumerable<IConnectionModel> connectionModelsList);
		bool CheckDeviceNameUniqueness(string newDeviceName, IDeviceModel selectedDeviceModel);
		IDeviceModel GetDeviceModel(Guid deviceGUID);
		IDeviceModel GetFielBusDeviceOfConnectionPort(IConnectionPort connectionPort);
		IDeviceModel AddNewObject(IMetaDevice deviceToAdd, Guid contextGuid);
		/// <summary>
		/// Both dialog methods return a Guid, whereas AddNewObject returns the created
		/// IDeviceModel, so callers resolve the Guid themselves.
		/// </summary>
		Guid OpenAddObjectDialog(Guid objectGuid, string dialogTitle, bool showNewGUIspecificDevices);
        void RemoveDeviceFromProject(Guid objectGuid);
        void setActiveApplicationInProject(IDeviceApplication application);
        void ReInitSingleDeviceModel(IDeviceModel deviceModel);
		void SelectNodeInDevicesStructuredView(Guid objectGuid);
		void BringVijeoDesignerIntoFront(IDeviceModel hmiDeviceModel);
		INonCoDeSysDeviceModel CreateNewNonCoDeSysDevice(INonCoDeSysMetaDevice nonCoDeSysMetaDevice);
		bool CheckIfObjectCanBeRemoved(IDeviceModel deviceModel);
		IExpansionModuleDeviceModel GetExpansionModuleDeviceModel(Guid expansionModuleGuid);
		void OpenDefaultEditorInClassicView(Guid objectGuidToOpenDefaultEditorFor);
		IConnectionPort GetConnectionPort(Guid connectionPortGuid);
		Guid OpenClassicAddObjectDialog(Guid objectGuid, string dialogTitle);
		/// <summary>
		/// Returns the affected connection ports as a list; removal, by contrast, needs both the
		/// parent model and the model being removed.
		/// </summary>
		IList<IConnectionPort> AddExpansionModule(IDeviceModel deviceModel, Guid expansionModuleGuid);
		void RemoveExpansionModule(IDeviceModel parentDeviceModel, IDeviceModel deviceModelToBeRemoved);

		#endregion methods
	}

}
