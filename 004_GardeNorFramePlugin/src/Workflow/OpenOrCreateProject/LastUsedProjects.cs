/*
 * A workflow step that lists recently used projects. Each Show rebuilds the list control, the
 * information panel and the model, so the list is fetched fresh every time. It then highlights the
 * start control's open button, places the start control on the left and the list in the centre,
 * and shows the information panel. MainFrame must be set before Show because Initialize passes it
 * to Information. Cleanup disposes the information panel only if Show has run.
 */
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    public class LastUsedProjects : IWorkflowItem, IWorflowItemCleanup
    {
        /// <summary>
        /// Replaced with a new instance on every Show.
        /// </summary>
        private LastUsedProjectsControl lastUsedProjectsControl;
        private IMainFrame mainFrame;
        private readonly StartControl startControl;
        private Information information;
        private readonly IWorkflowBeforeProjectIsOpen main;
        private readonly IWhereAreTheProjects whereAreTheProjects;
        private readonly IProjectService projectService;
        private readonly IHandleProjectSelection handleProjectSelection;
        private LastUsedProjectsModel model;

        public LastUsedProjects(IWorkflowBeforeProjectIsOpen main,
            IWhereAreTheProjects whereAreTheProjects,
            IProjectService projectService,
            StartControl startControl,
            IHandleProjectSelection handleProjectSelection)
        {
            this.main = main;
            this.whereAreTheProjects = whereAreTheProjects;
            this.projectService = projectService;
            this.startControl = startControl;
            this.handleProjectSelection = handleProjectSelection;
        }

        public void Show()
        {
            // This must run first: it creates the list control and the information panel used
            // below.
            Initialize();
            startControl.HighlightOpenExisitingMachineButton();
            mainFrame.ShowLeft(startControl);
            mainFrame.ShowCenter(lastUsedProjectsControl);
            information.Show();
        }

        void Initialize()
        {
            lastUsedProjectsControl = new LastUsedProjectsControl();
            information = new Information(mainFrame, lastUsedProjectsControl.machineSelectionControl, projectService, handleProjectSelection);
            // The last-used list comes from whereAreTheProjects on each call, so it reflects the
            // current state.
            model = new LastUsedProjectsModel(main, whereAreTheProjects.GetLastUsed(projectService), projectService, handleProjectSelection);
            lastUsedProjectsControl.Model = model;
            // The model's filter handler is attached before InitializeFilter is called.
            lastUsedProjectsControl.machineSelectionControl.ViewModel.FileTypeFilter += model.filterTypeFilter;
            lastUsedProjectsControl.machineSelectionControl.ViewModel.InitializeFilter();
        }

        #region IWorkflowItem Members

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        #endregion

        public void Cleanup()
        {
            // information stays null until the first Show, hence the check.
            if (information != null)
                information.Dispose();
        }
    }
}
