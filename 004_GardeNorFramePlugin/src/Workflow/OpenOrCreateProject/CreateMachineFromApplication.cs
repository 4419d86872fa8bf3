/*
 * Workflow step that shows the create-machine-from-application screen. On Show it builds one
 * CreateMachineModel from the known applications and gives it to a left-hand control and a centre
 * machine-selection control. It then checks the first example and shows an Information panel.
 * Cleanup disposes that panel. MainFrame must be set before Show, because both
 * InititializeControls and Show use it.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    public class CreateMachineFromApplication : IWorkflowItem, IWorflowItemCleanup
    {
        private CreateMachineFromApplicationControl control;
        private MachineSelectionControl machineSelectionControl;
        private readonly IProjectService projectService;
        private readonly IWhereAreTheProjects whereAreTheProjects;
        private Information information;
        private IMainFrame mainFrame;
        
        private readonly IHandleProjectSelection handleProjectSelection;
        
        
        public CreateMachineFromApplication(IProjectService projectService, IWhereAreTheProjects whereAreTheProjects, IHandleProjectSelection createNewProjectFromExisting)
        {
            this.projectService = projectService;
            this.whereAreTheProjects = whereAreTheProjects;
            this.handleProjectSelection = createNewProjectFromExisting;
        }
        
        /// <summary>
        /// Every call builds a new model and new controls. Both controls share the single model
        /// instance, and Information receives the main frame as it is at this moment.
        /// </summary>
        private void InititializeControls()
        {
            var createMachineModel = new CreateMachineModel(whereAreTheProjects.Applications, projectService, handleProjectSelection);
            control = new CreateMachineFromApplicationControl {DataContext = createMachineModel};
            
            machineSelectionControl = new MachineSelectionControl {Model = createMachineModel};
            
            information = new Information(mainFrame, machineSelectionControl, projectService, handleProjectSelection);
        }

        /// <summary>
        /// Checks the first example. It returns quietly when the data context is not a
        /// CreateMachineModel, has no example list, or the list is empty.
        /// </summary>
        private void CheckFirstCommand()
        {
            var dataContext = control.DataContext as CreateMachineModel;
            
            if (dataContext == null)
            {
                return;
            }
            if (dataContext.Examples == null)
            {
                return;
            }
            if (dataContext.Examples.Count > 0)
            {
                dataContext.Examples[0].IsChecked = true;
            }
        }
        
        public void Show()
        {
            InititializeControls();
            CheckFirstCommand();
            
            mainFrame.ShowLeft(control);
            mainFrame.ShowCenter(machineSelectionControl);
            information.Show();
        }
        
        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        /// <summary>
        /// information is null until Show has run, so Cleanup before Show does nothing.
        /// </summary>
        public void Cleanup()
        {
            if (information != null)
                information.Dispose();
        }
    }
}
