using System;
using System.IO;
using System.Windows.Forms;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    /// <summary>
    /// Copies project files with ProjectDuplicator, and asks the user where a new project is to be
    /// stored, starting in the preferred project folder.
    /// </summary>
    public class ProjectDuplicatorWithDialog : IProjectDuplicator
    {
        private const string PROJECT_FILE_EXTENSION = ".project";
        private readonly ISpecialPaths specialPaths;
        private readonly ProjectDuplicator projectDuplicator = new ProjectDuplicator();

        public ProjectDuplicatorWithDialog(ISpecialPaths specialPaths)
        {
            this.specialPaths = specialPaths;
        }

        /// <summary>
        /// Copies the source project into the target folder under its own file name; false when the
        /// copy failed, and the out parameter is then null.
        /// </summary>
        public bool CreateCopy(string sourcePath, string targetPath, out FileInfo thisIsWhereCopyIsLocated)
        {
            thisIsWhereCopyIsLocated = null;
            try
            {
                Directory.CreateDirectory(targetPath);
                var copy = new FileInfo(Path.Combine(targetPath, Path.GetFileName(sourcePath)));
                projectDuplicator.CreateCopy(sourcePath, copy.FullName);
                thisIsWhereCopyIsLocated = copy;
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
                UserMessage.PromptError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Null when the user cancels the dialog. The chosen folder becomes the last selected path.
        /// </summary>
        public FileInfo GetNewProjectPath(bool overwritePrompt)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "Project (*" + PROJECT_FILE_EXTENSION + ")|*" + PROJECT_FILE_EXTENSION;
                dialog.DefaultExt = PROJECT_FILE_EXTENSION;
                dialog.AddExtension = true;
                dialog.OverwritePrompt = overwritePrompt;
                dialog.InitialDirectory = specialPaths.ExistingOrDefaultPreferredPath;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                var newProjectPath = new FileInfo(dialog.FileName);
                specialPaths.LastSelectedPath = newProjectPath.DirectoryName;
                return newProjectPath;
            }
        }
    }
}
