/*
 * Handles the choice of an existing project file. It copies the file into the temporary folder,
 * opens the copy as the primary project, runs the caller-supplied post-creation step on it, and
 * then switches to working on that copy. The selected file itself is not opened.
 */
using System;
using System.IO;
using System.Windows.Input;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Workflow;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class CreateNewProjectFromExisting : HandleProjectBase
    {
        private readonly Action<IProject> postCreationStep;
        private readonly IProjectDuplicator projectDuplicator;
        private readonly IProjectService projectService;

        public CreateNewProjectFromExisting(IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen, 
            IProjectDuplicator projectDuplicator, 
            IProjectService projectService, 
            Action<IProject> postCreationStep, 
            IWorkOnProject workOnProject)
            : base(workflowBeforeProjectIsOpen, workOnProject)
        {
            this.projectDuplicator = projectDuplicator;
            this.projectService = projectService;
            this.postCreationStep = postCreationStep;
        }

        public override void HandleProjectSelected(FileInfo path)
        {
            FileInfo newProject;
            // When the copy fails, the method returns without a message and no workflow changes.
            var success = projectDuplicator.CreateCopy(path.FullName, Path.GetTempPath(), out newProject);
            
            if (success)
            {
                // The wait cursor covers only the opening; the finally block resets it even if
                // opening throws.
                Mouse.OverrideCursor = Cursors.Wait;
                
                IProject project;
                try
                {
                    project = projectService.OpenAsPrimaryProjectViaCommand(newProject, true);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
                // When opening yields no project, neither the post-creation step nor the workflow
                // switch runs.
                if (project != null)
                {
                    // The post-creation step runs before the switch, so it sees the freshly opened
                    // project before the work view takes over.
                    postCreationStep(project);
                    SwitchToWorkOnProject(newProject);
                }
            }
        }
    }
}
