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
        /// Copies the source project into the target folder under a file name no file there has yet,
        /// so an earlier copy (and the work saved in it) is never overwritten; false when the copy
        /// failed, and the out parameter is then null.
        /// </summary>
        public bool CreateCopy(string sourcePath, string targetPath, out FileInfo thisIsWhereCopyIsLocated)
        {
            thisIsWhereCopyIsLocated = null;
            try
            {
                Directory.CreateDirectory(targetPath);
                var copy = NewFileIn(targetPath, Path.GetFileName(sourcePath));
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
        /// The file name itself while the folder has no such file, else the first free
        /// "name (2).project", "name (3).project", ...
        /// </summary>
        private static FileInfo NewFileIn(string folder, string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            var file = new FileInfo(Path.Combine(folder, fileName));
            for (int number = 2; file.Exists; number++)
            {
                file = new FileInfo(Path.Combine(folder, name + " (" + number + ")" + extension));
            }
            return file;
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
