/*
 * Describes a device keyed by ObjectGuid, with a WPF Image, vendor, order and version texts and
 * controller and HMI flags. CustomName is the only settable member.
 */
using System;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	#region IDeviceInformation

	public interface IDeviceInformation
	{
		Guid ObjectGuid { get; }

		Image DeviceImage { get; }

		string OriginalDeviceName { get; }

		string Vendor { get; }

		string OrderNumber { get; }

		string Description { get; }

		string CustomName { get; set; }

		string DeviceVersion { get; }

		bool IsControllerDevice { get; }

		bool IsHMIDevice { get; }

		string DefaultInstanceName { get; }
	}

	#endregion
}
