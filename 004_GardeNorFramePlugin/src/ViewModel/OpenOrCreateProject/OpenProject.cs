/*
 * Opens a selected project file as the primary project through the project service. On success it
 * hands over to the work-on-project step through the base class. An InvalidProjectException is
 * logged and shown to the user; any other exception propagates.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Workflow;
using IO = System.IO;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class OpenProject : HandleProjectBase
    {
        readonly IProjectService projectService;

        public OpenProject(Workflow.OpenOrCreateProject.IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen, IProjectService projectService, IWorkOnProject workOnProject)
            : base(workflowBeforeProjectIsOpen, workOnProject)
        {
            this.projectService = projectService;
        }

        public override void HandleProjectSelected(IO.FileInfo path)
        {
            IProject project = null;
            try
            {
                project = projectService.OpenAsPrimaryProjectViaCommand(path, false);
            }
            catch (InvalidProjectException ivpe)
            {
                Log.Error(ivpe);
                UserMessage.PromptError(ivpe.Message);
            }

            // A null project skips the switch, whether it comes from the caught exception or from
            // the service itself.
            if (project != null)
            {
                SwitchToWorkOnProject(path);
            }
        }
    }
}
