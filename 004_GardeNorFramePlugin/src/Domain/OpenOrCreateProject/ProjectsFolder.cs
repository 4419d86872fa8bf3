/*
 * Holds a projects folder path together with a name for it.
 */
namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
    public class ProjectsFolder
    {
        public string projectsFolder;

        public string projectsFolderName;
    }
}
