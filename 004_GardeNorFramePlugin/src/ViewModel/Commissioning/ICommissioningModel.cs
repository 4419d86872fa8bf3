/*
 * Declares the commissioning view-model contract. It raises property-change notifications, looks
 * up online state and online information per device Guid, starts polling with a refresh callback
 * and stops it again, and runs login or logout over a list of application selections.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning
{
	public interface ICommissioningModel : INotifyPropertyChanged
	{
		#region methods

		UserControl GetDeviceEditorUserControl();

		OnlineState GetDeviceOnlineState(Guid deviceGuid);

		void StartPolling(Action refreshOnlineState);

		void StopPolling();

		IOnlineDeviceInformation GetOnlineDeviceInformation(Guid deviceGuid);

		void InformationModelSelectionChanged(object sender, InformationEventArgs e);

		bool ApplicationLoginLogout(List<OnlineApplicationSelection> applicationSelectionList);

		bool CanProcessLoginLogout { get; }

		bool CanProcessMultipleDownload { get; }

		/// <summary>
		/// A settable callback that takes a device Guid, so callers assign the behaviour and the
		/// implementation only invokes it.
		/// </summary>
		Action<Guid> SwitchToDeviceParameterWorkflowItem { get; set; }
		#endregion methods
	}
}
