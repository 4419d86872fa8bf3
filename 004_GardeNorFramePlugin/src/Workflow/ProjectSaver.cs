/*
 * Saves the primary project only when one is open and has unsaved changes. NeedsToBeSaved is false
 * without a primary project, so Save then does nothing.
 */
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Workflow
{
    public class ProjectSaver : IProjectSaver
    {
        private readonly IProjectService projectService;
        
        public ProjectSaver(GardeNor.Frame.Plugin.CoDeSys.IProjectService projectService)
        {
            this.projectService = projectService;
        }

        public bool NeedsToBeSaved
        {
            get
            {
                if (!projectService.HasPrimaryProject)
                    return false;
                else
                    return projectService.PrimaryProject.IsDirty;
            }
        }

        public void Save()
        {
            // Checking first avoids saving a clean project and avoids touching PrimaryProject when
            // none exists.
            if (NeedsToBeSaved)
            {
                projectService.PrimaryProject.Save();
            }
        }
    }
}
