namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// A device model that exists only in this plug-in's machine layout, not in the project's
	/// device tree; the layout stores it with its type and custom name.
	/// </summary>
	public interface INonCoDeSysDeviceModel : IDeviceModel
	{
	}
}
