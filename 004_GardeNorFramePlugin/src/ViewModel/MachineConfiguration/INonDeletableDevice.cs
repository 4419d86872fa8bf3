namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// Marks a device that the user cannot remove on its own, since it belongs to another device.
	/// </summary>
	public interface INonDeletableDevice
	{
	}
}
