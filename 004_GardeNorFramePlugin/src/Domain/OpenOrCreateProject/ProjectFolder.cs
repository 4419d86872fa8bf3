/*
 * Groups project descriptions under a folder name, storing both exactly as the constructor
 * receives them.
 */
using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
    public class ProjectFolder
    {
        private readonly string name;
        private readonly IList<ProjectDescription> projects;

        public ProjectFolder(string name, IList<ProjectDescription> projects)
        {
            this.name = name;
            // The caller's list reference is kept rather than copied, so any later change to that
            // list shows through Projects.
            this.projects = projects;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public IList<ProjectDescription> Projects
        {
            get
            {
                return this.projects;
            }
        }
    }
}
