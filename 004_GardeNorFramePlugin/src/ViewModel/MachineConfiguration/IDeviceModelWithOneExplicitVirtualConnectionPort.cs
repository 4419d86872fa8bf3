/*
 * Adds a single get-only virtual connection port to the device model contract.
 */
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	public interface IDeviceModelWithOneExplicitVirtualConnectionPort : IDeviceModel
	{
				IConnectionPort VirtualConnectionPort { get; }
	}
}
