/*
 * Holds a project's name with two file locations, the project's own file and its
 * detail-information file, assigned once in the constructor and then only read through get-only
 * properties.
 */
using System.IO;

namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
    public class ProjectDescription
    {
        private readonly string name;
        private readonly FileInfo path;
        private readonly FileInfo detailInformationPath;

        /// <summary>
        /// No argument is checked, so null values are stored as given; a FileInfo can also point at
        /// a file that does not exist.
        /// </summary>
        public ProjectDescription(string name, FileInfo path, FileInfo detailInformationPath)
        {
            this.name = name;
            this.path = path;
            this.detailInformationPath = detailInformationPath;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public FileInfo Path
        {
            get
            {
                return this.path;
            }
        }

        public FileInfo DetailInformationPath
        {
            get
            {
                return this.detailInformationPath;
            }
        }
    }
}
