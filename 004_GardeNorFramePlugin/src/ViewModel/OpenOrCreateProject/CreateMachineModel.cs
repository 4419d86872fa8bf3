/*
 * Builds the create-project view model: one checkbox entry per project folder, each holding the
 * machines found under it. All entries share one handler. It refills the shared machine list from
 * whichever entry raised it and selects the first machine, or none when the list is empty. The
 * first entry starts checked, with its machines shown.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class CreateMachineModel : AbstractMachineSelectionModel
    {
        private readonly List<HasMachines> examples;
        private readonly ObservableCollection<Machine> machinesForCurrentSelection;

        public CreateMachineModel(IList<ProjectFolder> projects, IProjectService projectService, IHandleProjectSelection handleProjectSelection):base(handleProjectSelection)
        {
            machinesForCurrentSelection = new ObservableCollection<Machine>();
            var handleExampleSelectionChanged = new System.EventHandler((sender, args) => {
                                 machinesForCurrentSelection.Clear();

                                 HasMachines checkBoxExample = (HasMachines)sender;
                                 checkBoxExample.Machines.ToList().ForEach(machine => machinesForCurrentSelection.Add(machine));
                                 // Example: an entry with three machines gives index 0, and one
                                 // with none gives -1.
                                 SelectedIndex = machinesForCurrentSelection.Count > 0 ? 0 : -1;
                             });
            
            // Deferred LINQ projection; Count and ToList each enumerate it.
            var category = projects.Select(project => new HasMachines
                                            {
                                                Command = new MachineSelectionCommand(handleExampleSelectionChanged),
                                                Text = project.Name,
                                                Machines = GetMachines(project.Projects, projectService).ToList(),
                                                IsChecked = false
                                            });
           
            // With no project folders the constructor stops here, so Examples stays null and
            // contextMenuEnabled is left unchanged.
            if(category.Count() == 0)
                return;
         
            examples = category.ToList();
            // The first entry's machines are copied in directly rather than through the selection
            // handler, so SelectedIndex is not set here.
            examples[0].IsChecked = true;
            
            examples[0].Machines.ToList().ForEach(machine => machinesForCurrentSelection.Add(machine));
            // Assigned through the base type, so the value is shared rather than per instance.
            AbstractMachineSelectionModel.contextMenuEnabled = false;
        }

        public List<HasMachines> Examples { get { return examples; } }

        #region Overrides

        public override ObservableCollection<Machine> MachinesForCurrentSelection
        {
            get
            {
                return machinesForCurrentSelection;
            }
        }

        public override bool FileTypeFilterVisibility
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
