/*
 * Handles the user's choice in the open-or-create-project step. HandleProjectBase keeps the
 * workflow that runs before a project is open and gives subclasses SwitchToWorkOnProject to move
 * on to working on the project. CreateNewProject asks for a new project location and creates the
 * project there under a wait cursor. It then runs the follow-up steps and switches the workflow.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public abstract class HandleProjectBase : IHandleProjectSelection
    {
        protected HandleProjectBase(
            IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen,
            Workflow.IWorkOnProject workOnProject)
        {
            this.workflowBeforeProjectIsOpen = workflowBeforeProjectIsOpen;
            this.workOnProject = workOnProject;
        }

        public abstract void HandleProjectSelected(FileInfo path);

        /// <summary>
        /// Calls WorkOnProject on the pre-open workflow; the path argument is not passed on to that
        /// call.
        /// </summary>
        protected void SwitchToWorkOnProject(FileSystemInfo path)
        {
            this.workflowBeforeProjectIsOpen.WorkOnProject();
        }

        protected readonly IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen;
        private readonly Workflow.IWorkOnProject workOnProject;
    }

    /// <summary>
    /// Create a new project
    /// </summary>
    public class CreateNewProject : HandleProjectBase
    {
        private readonly Action<Domain.IProject> postCreationStep;
        private readonly IProjectDuplicator projectDuplicator;
        private readonly IProjectService projectService;

        public CreateNewProject(IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen,
            IProjectDuplicator projectDuplicator, IProjectService projectService,
            Action<Domain.IProject> postCreationStep,
            Workflow.IWorkOnProject workOnProject)
            : base(workflowBeforeProjectIsOpen, workOnProject)
        {
            this.projectDuplicator = projectDuplicator;
            this.projectService = projectService;
            this.postCreationStep = postCreationStep;
        }

        public override void HandleProjectSelected(FileInfo path)
        {
            // The new location comes from projectDuplicator, not from path; a null result ends the
            // method with nothing created.
            var newProjectPath = projectDuplicator.GetNewProjectPath(false);
            if (newProjectPath != null)
            {
                // The wait cursor is shown only while the project is created; finally clears the
                // override even if creation throws.
                Mouse.OverrideCursor = Cursors.Wait;
                Domain.IProject newProject;
                try
                {
                    // Create project
                    newProject = this.projectService.CreateProject(newProjectPath);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }

                // A null project from CreateProject also ends the method, so no option is changed
                // and no workflow switch happens.
                if (newProject != null)
                {
                    this.projectService.ActivateDownloadInformationFilesOption();

                    // The download option and the post-creation step both run before the switch,
                    // so both have been applied to the new project before the work-on-project
                    // workflow is entered.
                    postCreationStep.Invoke(newProject);
                    this.SwitchToWorkOnProject(newProjectPath);
                }
            }
        }
    }
}
