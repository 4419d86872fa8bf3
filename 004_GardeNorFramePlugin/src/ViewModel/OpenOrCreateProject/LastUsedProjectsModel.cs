/*
 * Builds the recently used project list for the project start screen by flattening the projects of
 * every given folder into machines. It keeps the full list and a second collection that the view
 * binds to. The stored file extension selection is applied once in the constructor, and every
 * later filter change goes through the public delegate, which hands both lists and the chosen file
 * type to ViewSelectionModel.FilterMachines. Browsing for a project not in the list is passed on
 * to the workflow.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    /// <summary>
    /// View model for last used projects
    /// </summary>
    public class LastUsedProjectsModel : AbstractMachineSelectionModel
    {
        /// <summary>
        /// Contains workflow
        /// </summary>
        private readonly IWorkflowBeforeProjectIsOpen controller;

        /// <summary>
        /// Contains all projects
        /// </summary>
        private readonly ObservableCollection<Machine> lastUsedProjects;

        /// <summary>
        /// Contains list of filtered projects
        /// </summary>
        private readonly ObservableCollection<Machine> filteredProjects;

        /// <summary>
        /// Filters all use projects by currently selected file type filter
        /// </summary>
        public readonly FileTypeFilterDelegate filterTypeFilter;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="controller">Reference to workflow</param>
        /// <param name="lastUsedProjectFolders">Last used project descritions</param>
        /// <param name="projectService">Project service <see cref="IProjectService"/></param>
        public LastUsedProjectsModel(IWorkflowBeforeProjectIsOpen controller, IEnumerable<ProjectFolder> lastUsedProjectFolders, IProjectService projectService, IHandleProjectSelection handleProjectSelection) : base(handleProjectSelection)
        {
            this.controller = controller;

            var projects = new List<ProjectDescription>();
            // Projects from all folders are appended in folder order into one flat list, and no
            // duplicates are removed here; an empty folder adds nothing.
            lastUsedProjectFolders.ToList().ForEach(folder => folder.Projects.ToList().ForEach(projects.Add));

            var machines = GetMachines(projects, projectService);
            lastUsedProjects = new ObservableCollection<Machine>(machines);
            // Both collections start from the same machines but are separate instances, so
            // filtering can change the shown collection while the full one stays intact as the
            // source for every later filter.
            filteredProjects = new ObservableCollection<Machine>(machines);
            // The lambda captures both collections, so each call filters against the complete list
            // rather than against what an earlier filter left behind.
            filterTypeFilter = (fileType) => ViewSelectionModel.FilterMachines(lastUsedProjects, filteredProjects, fileType);

            // Set initial selection filter as last used selection filter
            ViewSelectionModel.FilterMachines(lastUsedProjects, filteredProjects, Settings.Default.FileExtSelection);

            // Disable context menu since we don't need any of the actions in the context menu at this state
            contextMenuEnabled = false;
        }

        /// <summary>
        /// Get's all mchines to show for current selected view model
        /// </summary>
        public override ObservableCollection<Machine> MachinesForCurrentSelection
        {
            get
            {
                // Returns the same collection instance every time, so filtering changes reach the
                // bound view without the property itself changing.
                return filteredProjects;
            }
        }

        /// <summary>
        /// Controls the visibility of the file type filter control
        /// </summary>
        public override bool FileTypeFilterVisibility
        {
            get
            {
                // The file type filter control is always shown for this model.
                return true;
            }
        }

        /// <summary>
        /// Call workflow to browse for a project
        /// </summary>
        public void Browse()
        {
            // The selection of another project file is left entirely to the workflow.
            controller.OpenMachine();
        }
    }
}
