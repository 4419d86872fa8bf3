/*
 * Machine selection view model: handles project selection and exposes observable machines, a
 * filter visibility flag and a settable selected index.
 */
using System.Collections.ObjectModel;

using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	public interface IMachineSelectionModel : IHandleProjectSelection
	{
		ObservableCollection<Machine> MachinesForCurrentSelection { get; }

		bool FileTypeFilterVisibility { get; }

		int SelectedIndex { get; set; }
	}
}
