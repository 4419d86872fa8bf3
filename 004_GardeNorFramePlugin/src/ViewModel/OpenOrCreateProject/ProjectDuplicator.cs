using System.IO;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    /// <summary>
    /// Copys selected project template files.
    /// </summary>
    public class ProjectDuplicator
    {

        #region Methods

        /// <summary>
        /// Copies the source file to the target path, overwriting an existing target,
        /// and makes the copy writable.
        /// </summary>
        /// <param name="sourcePath">source file name</param>
        /// <param name="targetPath">target file name</param>
        public void CreateCopy(string sourcePath, string targetPath)
        {
            FileInfo destinationFileInfo = new FileInfo(targetPath);
            FileInfo sourceFileInfo = new FileInfo(sourcePath);

            // we might replace the content of a write protected source resource
            if (destinationFileInfo.Exists)
            {
                destinationFileInfo.IsReadOnly = false;
            }
            File.Copy(sourceFileInfo.FullName, destinationFileInfo.FullName, true);
            // The FileInfo read the target before the copy existed; Mono keeps that state, so it
            // is read again before the attributes are set.
            destinationFileInfo.Refresh();
            destinationFileInfo.Attributes = sourceFileInfo.Attributes;
            // the new copy's content shall be editable
            destinationFileInfo.IsReadOnly = false;
        }

        #endregion
    }
}
