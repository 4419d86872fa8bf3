/*
 * Declares a callback delegate that receives the Machine that was selected.
 */
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.ViewModel.Properties
{
	public delegate void MachineSelectedDelegate(Machine selected);
}
