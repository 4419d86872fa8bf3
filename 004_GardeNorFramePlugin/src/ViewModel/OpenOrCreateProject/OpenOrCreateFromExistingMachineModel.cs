/*
 * Lists the machine projects found in a chosen folder. Each load clears the full list, refills it
 * through projectsContainer.GetMachines, rebuilds filteredProjects from it with the current file
 * type filter through ViewSelectionModel.FilterMachines, and resets SelectedIndex. The view reads
 * only filteredProjects. Public delegates let other code read the last folder, reload it and
 * change the filter, which starts from the saved settings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class OpenOrCreateFromExistingMachineModel : AbstractMachineSelectionModel
    {
        readonly IWhereAreTheProjects projectsContainer;
        readonly IProjectService projectService;
        readonly ObservableCollection<Machine> machinesForCurrentSelection;
        public readonly GetPathDelegate getPathDelegate;
        public readonly UpdateMachinesDelegate updateMachinesDelegate;
        private DirectoryInfo selectedDirectoryPath;
        public readonly FileTypeFilterDelegate filterTypeFilter;
        readonly ObservableCollection<Machine> filteredProjects;
        private string fileTypeFilter;
        public OpenOrCreateFromExistingMachineModel(IWhereAreTheProjects projectsContainer, IProjectService projectService, IHandleProjectSelection handleProjectSelection)
            : base(handleProjectSelection)
        {
            fileTypeFilter = Settings.Default.FileExtSelection;

            this.projectsContainer = projectsContainer;
            this.projectService = projectService;
            machinesForCurrentSelection = new ObservableCollection<Machine>();
            filteredProjects = new ObservableCollection<Machine>();

            getPathDelegate = () => { return selectedDirectoryPath; };
            // Reloads from the stored folder, which is still null until SelectedPathChanged has
            // run.
            updateMachinesDelegate = () =>
                {
                    ClearSelection();
                    var machines = projectsContainer.GetMachines(selectedDirectoryPath, projectService);
                    machines.ForEach(machine => machinesForCurrentSelection.Add(machine));
                    ViewSelectionModel.FilterMachines(machinesForCurrentSelection, filteredProjects, fileTypeFilter);
                    SelectedIndex = 0;
                };
            // Changing the filter refilters the list already loaded and does not read the folder
            // again.
            filterTypeFilter = (fileType) =>
            {
                fileTypeFilter = fileType;
                ViewSelectionModel.FilterMachines(machinesForCurrentSelection, filteredProjects, fileTypeFilter);
            };
            ViewSelectionModel.FilterMachines(machinesForCurrentSelection, filteredProjects, fileTypeFilter);
            // The backing flag is static in the base class, so this turns the context menu off for
            // every selection model.
            ContextMenuEnabled = false;
        }

        public void SelectedPathChanged(DirectoryInfo selectedDirectory)
        {
            ClearSelection();
            List<Machine> machines = projectsContainer.GetMachines(selectedDirectory, projectService);
            machines.ForEach(machine => machinesForCurrentSelection.Add(machine));
            ViewSelectionModel.FilterMachines(machinesForCurrentSelection, filteredProjects, fileTypeFilter);
            SelectedIndex = 0;
            // The path is stored only after loading, so if GetMachines throws, the old path stays
            // while the list is already cleared.
            selectedDirectoryPath = selectedDirectory;
            
        }

        /// <summary>
        /// Clears only the full list; the filtered list keeps its items until the next
        /// FilterMachines call.
        /// </summary>
        public void ClearSelection()
        {
            machinesForCurrentSelection.Clear();
        }

        public override ObservableCollection<Machine> MachinesForCurrentSelection { get { return filteredProjects; } }
        public override bool FileTypeFilterVisibility
        {
            get { return true; }
        }
    }
}
