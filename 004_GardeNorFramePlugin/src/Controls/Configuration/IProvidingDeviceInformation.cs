/*
 * Raises an event with InformationEventArgs when the selected device information changes.
 */
using System;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
	public interface IProvidingDeviceInformation
	{
		event EventHandler<InformationEventArgs> DeviceInformationSelectionChanged;
	}
}
