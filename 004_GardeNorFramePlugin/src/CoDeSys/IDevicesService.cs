/*
 * Gathers device work in the CoDeSys project: the meta device list, device editor controls and
 * identification, plugging and unplugging slot devices, and many DTM functions run on an
 * IDeviceModel. Most DTM actions are paired with a bool Enabled query, so a caller can gate a
 * command before running it. Editors are added and removed through AddEditor and RemoveEditor, and
 * a change to a slot device is signalled through an event.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.FdtIntegration;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Windows.Forms;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IDevicesService
	{
		IList<IMetaDevice> GetMetaDevices();

		/// <summary>
		/// Returns a Windows Forms UserControl, unlike the WPF controls that IMainFrame takes.
		/// </summary>
		UserControl GetDeviceEditorUserControl(int projectHandle, Guid deviceGuid);

		Guid SelectParentDeviceNodeInDevicesStructuredView(Guid objectGuid);
        IDeviceIdentification GetDeviceIdentification(Guid deviceGuid);

		void AddEditor(IEditor coDeSysEditor);
		void RemoveEditor(IEditor coDeSysEditor);

		Guid OpenPlugDeviceDialog(Guid deviceGuidToOpenDialogFor);
		void SetPlugDeviceDialogBehavior(bool pluggingIsActive);

		void UnPlugSlotDevice(Guid guidOfDeviceToBeDeleted);

		event EventHandler ASlotDeviceHasBeenModifiedEvent;

		/// <summary>
		/// The two overloads take either a device model or an object Guid; both return a string and
		/// take the CoDeSys editor to work with.
		/// </summary>
		string ExecuteStandardDTMCommand(IDeviceModel deviceModel, StandardDtmCommands dtmCommandToExecute, IEditor deviceEditor);
		string ExecuteStandardDTMCommand(Guid objectGuid, StandardDtmCommands dtmCommandToExecute, IEditor deviceEditor);

		bool DTMCheckEnabled(IDeviceModel deviceModel);
		bool DTMStandardFunctionsEnabled(IDeviceModel deviceModel);
		List<string> GetDTMStandardFunctionsList(IDeviceModel deviceModel);
		/// <summary>
		/// The standard, additional and documentation functions each pair a query that returns a
		/// list of strings with a call that takes a string named document.
		/// </summary>
		void ExecuteDTMStandardFunction(IDeviceModel deviceModel, string document);

		bool DTMAdditionalFunctionsEnabled(IDeviceModel deviceModel);
		List<string> GetDTMAdditionalFunctionsList(IDeviceModel deviceModel);
		void ExecuteDTMAdditionalFunction(IDeviceModel deviceModel, string document);

		bool ShowDTMDocumentationEnabled(IDeviceModel deviceModel);
		List<string> GetDTMDocumentList(IDeviceModel deviceModel);
		void ShowDTMDocumentation(IDeviceModel deviceModel, string document);

		void DTMExport(IDeviceModel deviceModel);
		bool DTMExportEnabled(IDeviceModel deviceModel);
		void DTMImport(IDeviceModel deviceModel);
		bool DTMImportEnabled(IDeviceModel deviceModel);

		void DTMCheckInstances(IDeviceModel deviceModel);
		bool DTMCheckInstancesEnabled(IDeviceModel deviceModel);
		
		void SetDTMOnline(IDeviceModel deviceModel);
		bool DTMGoOnlineEnabled(IDeviceModel deviceModel);
		void SetDTMOffline(IDeviceModel deviceModel);
		bool DTMGoOfflineEnabled(IDeviceModel deviceModel);
		
		void DownloadDTMChildParameters(IDeviceModel deviceModel);
		bool DownloadDTMChildParametersEnabled(IDeviceModel deviceModel);
		void DownloadDTMParameters(IDeviceModel deviceModel);
		bool DownloadDTMParametersEnabled(IDeviceModel deviceModel);
		void UploadDTMParameters(IDeviceModel deviceModel);
		bool UploadDTMParametersEnabled(IDeviceModel deviceModel);

		void CancelDTMParametersTransfer(IDeviceModel deviceModel);
		bool CancelDTMParametersTransferEnabled(IDeviceModel deviceModel);

		/// <summary>
		/// The closing Possible checks take a project handle and a Guid, not a device model like
		/// the DTM queries.
		/// </summary>
		IDeviceListWrapper GetDevicesListWrapper();
		bool PossibleToInsertDevice(int projectHandle, Guid guid);
		bool PossibleToPlugDevice(int projectHandle, Guid guid);
		bool PossibleToUnPlugDevice(int projectHandle, Guid guid);
	}
}
