/*
 * Builds the step's view model and controls when the step is shown, places them in the main frame
 * and opens the information panel, then disposes that panel on cleanup. MainFrame must be set
 * before Show, because both control creation and placement read it. Cleanup only touches the
 * information panel and works whether or not Show has run.
 */
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    public class PreferredImplementation : IWorkflowItem, IWorflowItemCleanup
    {
        private readonly IProjectService projectService;
        private readonly IWhereAreTheProjects whereAreTheProjects;
        private Information information;
        private IMainFrame mainFrame;
        private MachineSelectionControl piChoiceControl;
        private PIQuestionsControl piQuestionsControl;
        private readonly IHandleProjectSelection handleProjectSelection;
        private readonly string rootPath;
        private readonly ILanguagesService languagesService;

        /// <summary>
        /// Only stores dependencies; nothing is built until Show, so construction needs no main
        /// frame.
        /// </summary>
        public PreferredImplementation(IProjectService projectService,
            IWhereAreTheProjects whereAreTheProjects,
            string rootPath, IHandleProjectSelection createNewProjectFromExisting,
            ILanguagesService languagesService)
        {
            this.projectService = projectService;
            this.whereAreTheProjects = whereAreTheProjects;
            handleProjectSelection = createNewProjectFromExisting;
            this.rootPath = rootPath;
            this.languagesService = languagesService;
        }

        private void InitializeControls()
        {
            var viewModel = new PreferredImplementationModel(handleProjectSelection, whereAreTheProjects, rootPath, languagesService);
            // double.NaN is WPF's Auto size, so the frame regions decide the controls' extent.
            piQuestionsControl = new PIQuestionsControl(viewModel) { Width = double.NaN, Height = double.NaN };
            piChoiceControl = new MachineSelectionControl() { Model = viewModel, Height = double.NaN, Width = double.NaN };
            // Receives the current mainFrame, so a null frame here reaches the information panel.
            information = new Information( mainFrame, piChoiceControl, projectService, handleProjectSelection);
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        public void Show()
        {
            // Each call creates a fresh view model, so choices from an earlier showing are not
            // kept.
            InitializeControls();
            
            mainFrame.ShowLeft(piQuestionsControl);
            mainFrame.ShowCenter(piChoiceControl);
            information.Show();
        }

        public void Cleanup()
        {
            // Information is null when Show never ran.
            if (information != null)
            {
                information.Dispose();
            }
        }
    }
}
