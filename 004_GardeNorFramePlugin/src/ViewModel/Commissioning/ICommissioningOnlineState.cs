/*
 * Declares a single lookup that returns an OnlineState for a device identified by its Guid.
 */
using System;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning
{
	public interface ICommissioningOnlineState
	{
		OnlineState GetDeviceOnlineState(Guid deviceGuid);
	}
}
