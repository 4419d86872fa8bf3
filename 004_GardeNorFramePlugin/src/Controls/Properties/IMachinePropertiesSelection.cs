/*
 * Reports which of three machine property views is selected.
 */
namespace GardeNor.Frame.Plugin.Controls.Properties
{
	public enum MachinePropertiesSelected
	{
		General,
		Description,
		CustomInformation
	}

	public interface IMachinePropertiesSelection
	{
		MachinePropertiesSelected SelectedView();
	}
}
