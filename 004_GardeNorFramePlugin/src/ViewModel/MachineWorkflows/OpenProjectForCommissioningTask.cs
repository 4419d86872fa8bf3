/*
 * Opens the project file the user picked as the primary project and, only if a project comes back,
 * switches the commissioning controller to its commissioning workflow. An InvalidProjectException
 * is logged and not rethrown, so a rejected file leaves the workflow unchanged. Other exceptions
 * from the project service pass to the caller.
 */
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using FileInfo = System.IO.FileInfo;
using ICommissioningMachine = GardeNor.Frame.Plugin.Workflow.MachineWorkflows.ICommissioningMachine;
using IProjectService = GardeNor.Frame.Plugin.CoDeSys.IProjectService;
using InvalidProjectException = GardeNor.Frame.Plugin.CoDeSys.InvalidProjectException;
using Log = GardeNor.Frame.Plugin.Logging.Log;

namespace GardeNor.Frame.Plugin.ViewModel.MachineWorkflows
{
    public class OpenProjectForCommissioningTask : IHandleProjectSelection
    {
        private readonly IProjectService projectService;
        private readonly ICommissioningMachine controller;

        public OpenProjectForCommissioningTask(IProjectService projectService,
                                               ICommissioningMachine controller)
        {
            this.projectService = projectService;
            this.controller = controller;
        }

        public void HandleProjectSelected(FileInfo path)
        {
            IProject primaryProject = null;
            try
            {
                primaryProject = this.projectService.OpenAsPrimaryProjectViaCommand(path, false);
            }
            catch (InvalidProjectException ex)
            {
                Log.Error(ex);
            }
          
            // The project stays null when opening threw InvalidProjectException, and the service
            // may also return null. In both cases the workflow is not shown.
            if (primaryProject !=null) //project successfuly opened
            {
                this.controller.ShowCommissioningWorkflow();
            }
        }
    }
}
