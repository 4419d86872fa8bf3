/*
 * Contracts for the machine configuration view: a connector control that exposes its middle point
 * and connection port, and a control that opens editor dialogs for devices, objects, connections
 * and protocol settings.
 */
using System.Windows;
using System;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.CoDeSys;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Workflow;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
	public interface IConnectorControl
	{
		Point MiddlePoint { get; }
		IConnectionPort Connector { get; set; }
		/// <summary>
		/// Maps a connector control to a MachineConfigurationControl.
		/// </summary>
		MachineConfigurationControl GetMachineConfigControl(IConnectorControl connectorControl);
	}

	public interface IPLCParameterControl
	{
		void ShowDeviceEditorDialog(IDeviceModel model);

		void ShowObjectEditorDialog(int projectHandle, Guid objectGuid);
		void ShowInterfaceBusSlotDeviceDialog(IDeviceModel model, bool allowAddDevice);
		void ShowConnectionDialog(IConnectionPort model);
		void SaveCurrentEditorValues();
		IProjectService ProjectService { get; }
		void CloseCurrentEditor();
		/// <summary>
		/// The port manager arrives as a Func, so the lookup runs only when the receiving code
		/// invokes it.
		/// </summary>
		void ShowProtocolSettingDialog(IConnectionPort connectionPort, Func<IPortManager> getPortManager);
		void ShowDeviceEditorDialogForExpertIOAndExpansionModules(IDeviceModel deviceModel);
		void ShowSoftMotionGeneralEditorDialog(IDeviceModel deviceModel);
		void ShowSoftMotionDeviceEditorDialog(IDeviceModel deviceModel);
	}
}
