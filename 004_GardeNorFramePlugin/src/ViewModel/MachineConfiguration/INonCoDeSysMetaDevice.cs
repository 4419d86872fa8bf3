using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// Catalogue entry of a device that is created only in the machine layout; adding one builds
	/// an INonCoDeSysDeviceModel instead of a project device.
	/// </summary>
	public interface INonCoDeSysMetaDevice : IMetaDevice
	{
	}
}
