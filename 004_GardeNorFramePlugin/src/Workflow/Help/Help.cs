using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Controls.Help;
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel.Help;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.Help
{
    /// <summary>
    /// Start screen help entry of one category: the start control on the left, the category's help
    /// files in the center and the details of the selected file on the right. Example projects
    /// picked here go to the given project selection handler.
    /// </summary>
    public class Help : IWorkflowItem, IWorflowItemCleanup
    {
        /// <summary>
        /// The help folders below the learning center root, one per category.
        /// </summary>
        public enum HelpCategory
        {
            QuickOverview,
            Examples,
            ELearning,
            TrainingManual
        }

        private readonly StartControl startControl;
        private readonly IExternalApplicationService externalApplicationService;
        private readonly ILanguagesService languagesService;
        private readonly HelpCategory category;
        private readonly string rootPath;
        private readonly IHandleProjectSelection handleProjectSelection;
        private IMainFrame mainFrame;
        private HelpSelectionControl helpSelectionControl;
        private HelpFileInformationControl helpFileInformationControl;
        private HelpModel helpModel;

        public Help(StartControl startControl, IExternalApplicationService externalApplicationService, ILanguagesService languagesService,
            HelpCategory category, string rootPath, IHandleProjectSelection handleProjectSelection)
        {
            this.startControl = startControl;
            this.externalApplicationService = externalApplicationService;
            this.languagesService = languagesService;
            this.category = category;
            this.rootPath = rootPath;
            this.handleProjectSelection = handleProjectSelection;
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        /// <summary>
        /// Builds a fresh model on every Show, so the list starts at the category root each time.
        /// </summary>
        public void Show()
        {
            helpModel = new HelpModel(externalApplicationService, languagesService, category, rootPath, handleProjectSelection);
            helpModel.RefreshHelpInformation();

            helpSelectionControl = new HelpSelectionControl(helpModel);
            helpFileInformationControl = new HelpFileInformationControl(helpModel);
            helpSelectionControl.HelpFileSelected += helpModel.Delegate;
            helpSelectionControl.HelpFileSelected += helpFileInformationControl.HelpFileSelected;

            mainFrame.ShowLeft(startControl);
            mainFrame.ShowCenter(helpSelectionControl);
            mainFrame.ShowRight(helpFileInformationControl);
        }

        public void Cleanup()
        {
            if (helpSelectionControl != null)
            {
                helpSelectionControl.HelpFileSelected -= helpModel.Delegate;
                helpSelectionControl.HelpFileSelected -= helpFileInformationControl.HelpFileSelected;
            }
        }
    }
}
