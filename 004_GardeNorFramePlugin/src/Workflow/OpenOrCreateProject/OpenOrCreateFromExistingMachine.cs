using System.Windows.Controls;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    /// <summary>
    /// Workflow to create a project from an existing machine, starting with the first step.
    /// </summary>
    public class OpenOrCreateFromExistingMachine : IWorkflowItem, IWorflowItemCleanup
    {
        private BrowseMachineProjectControl browseExistingMachineControl;

        /// <summary>
        /// This control is responsible for showing all the existing machine projects to open.
        /// </summary>
        private MachineSelectionControl machineSelectionControlForExisting;

        /// <summary>
        /// The views model.
        /// </summary>
        private OpenOrCreateFromExistingMachineModel openOrCreateFromExistingMachineModel;

        /// <summary>
        /// The CoDeSys-facade.
        /// </summary>
        private IProjectService projectService;

        /// <summary>
        /// The control which shows machine meta information.
        /// </summary>
        private Information information;

        /// <summary>
        /// The container to add the controls to.
        /// </summary>
        private IMainFrame mainFrame;

        /// <summary>
        /// The calculation which folders should be used.
        /// </summary>
        private Domain.OpenOrCreateProject.IWhereAreTheProjects whereAreTheProjects;

        /// <summary>
        /// The code that handles the selection.
        /// </summary>
        private IHandleProjectSelection handleProjectSelection;

        /// <summary>
        /// Specifies various directories used by the CoDeSys installation.
        /// </summary>
        private ISpecialPaths specialPaths;

        /// <summary>
        /// Our selection (going to be shown on another page).
        /// </summary>
        private BrowseMachineProjectModel browseMachineProjectModel;
        
        /// <summary>
        /// First time initilaized (for more performance if doing this workflow twice)
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="whereAreTheProjects">The test-object</param>
        /// <param name="projectService">The CoDeSys-facade.</param>
        /// <param name="handleProjectSelection">The code to handle the selection.</param>
        /// <param name="specialPaths">The folder shortcuts.</param>
        public OpenOrCreateFromExistingMachine(Domain.OpenOrCreateProject.IWhereAreTheProjects whereAreTheProjects, IProjectService projectService, IHandleProjectSelection handleProjectSelection, ISpecialPaths specialPaths)
        {
            this.whereAreTheProjects = whereAreTheProjects;
            this.projectService = projectService;
            this.handleProjectSelection = handleProjectSelection;
            this.specialPaths = specialPaths;
        }
        
        /// <summary>
        /// View Instance 
        /// </summary>
        private void InititializeControls()
        {
            // Performance: We do not need a new initialization, because all models are already initialized, only models will be resetted.
            // The controls doesn't need to be reinitialized either because we always set the same owned models.
            if (this.initialized)
            {
                this.openOrCreateFromExistingMachineModel.ContextMenuEnabled = false;

                return;
            }
            
            // General definitions
            this.browseMachineProjectModel = new BrowseMachineProjectModel(specialPaths);

            // This is the view model for all these existing machine projects in box in the middle.
            this.openOrCreateFromExistingMachineModel = new OpenOrCreateFromExistingMachineModel(this.whereAreTheProjects,
                this.projectService, this.handleProjectSelection);

            // This is the middle control with a datagrid for existing machine projects.
            this.machineSelectionControlForExisting = new MachineSelectionControl
            {
                Model = this.openOrCreateFromExistingMachineModel
            };

            // Delegates are wired once only, which the initialized flag guarantees, so handlers
            // are not duplicated.
            this.machineSelectionControlForExisting.GetPath += openOrCreateFromExistingMachineModel.getPathDelegate;
            this.machineSelectionControlForExisting.UpdateMachines += openOrCreateFromExistingMachineModel.updateMachinesDelegate;

            this.machineSelectionControlForExisting.ViewModel.FileTypeFilter += openOrCreateFromExistingMachineModel.filterTypeFilter;

            // Must follow the FileTypeFilter subscription so the filter can use it.
            this.machineSelectionControlForExisting.ViewModel.InitializeFilter();

            // This is the control for the browsing-page on the left hand side. The left hand side shows the directory tree.
            this.browseExistingMachineControl = new BrowseMachineProjectControl(browseMachineProjectModel)
            {
                DataContext = this.openOrCreateFromExistingMachineModel
            };

            // This is the control for the information box at the bottom.
            this.information = new Information(this.mainFrame, this.machineSelectionControlForExisting, this.projectService, this.handleProjectSelection);
            
            // Event registration
            this.browseMachineProjectModel.FolderSelected += new System.Action<System.IO.DirectoryInfo>(openOrCreateFromExistingMachineModel.SelectedPathChanged);
            // Tree events feed the grid model, so selecting or clearing a folder updates the
            // machine list.
            this.browseMachineProjectModel.ClearFolderSelection += new System.Action(openOrCreateFromExistingMachineModel.ClearSelection);
            
            this.initialized = true;
        }
        

        /// <summary>
        /// This is an actual switcher for openning the next page. This method fills the Frame with all the controls needed for the new page.
        /// </summary>
        public void Show()
        {   
            // Initialization must come first because the fields below are null until it runs.
            this.InititializeControls();

            // Initialize components
            this.browseExistingMachineControl.IsBusy = true;

            // Refresh before scrolling (scroll performance optimization!).
            this.browseExistingMachineControl.RefreshTreeView();
            // The tree is refreshed before restoring the last path so scrolling acts on current
            // nodes.
            this.browseExistingMachineControl.StartWithLastSelectedPath();
            this.browseMachineProjectModel.RefreshSelectedFolder();

            // Add new framework controls to the frame
            this.mainFrame.ShowLeft(this.browseExistingMachineControl);
            this.mainFrame.ShowCenter(this.machineSelectionControlForExisting);

            // Show the information conrol.
            this.information.Show();

            // Not reset if a step above throws, so the control can stay busy.
            this.browseExistingMachineControl.IsBusy = false;
        }

        /// <summary>
        /// This is where the IWorkflowItem interface gets its reference to the Frame.
        /// </summary>
        public IMainFrame MainFrame
        {
            set
            {
                this.mainFrame = value;
            }
        }
        
        /// <summary>
        /// Removes Eventhandlers
        /// </summary>
        public void Cleanup()
        {
            // Throws if called before Show, because the control is created on first Show.
            this.browseExistingMachineControl.CleanUp();
        }
    }
}
