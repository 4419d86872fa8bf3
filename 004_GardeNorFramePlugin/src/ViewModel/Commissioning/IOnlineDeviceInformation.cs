/*
 * Describes a device's online status keyed by ObjectGuid: session, login and connection flags,
 * plus a settable list of OnlineApplicationInfo entries.
 */
using System;
using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning
{
	public interface IOnlineDeviceInformation
	{
		#region properties

		Guid ObjectGuid { get; }

		bool HasOnlineInformation { get; }

		/// <summary>
		/// OnlineState, IsExpansionModule and OnlineApplications are the only settable members; all
		/// other members are get-only.
		/// </summary>
		OnlineState OnlineState { get; set; }

		string SessionId { get; }

		bool IsLoggedIn { get; }

		bool IsConnected { get; }

		bool IsExpansionModule { get; set; }

		string ConnectStatus { get; }

		IList<OnlineApplicationInfo> OnlineApplications { get; set; }
		#endregion
	}
}
