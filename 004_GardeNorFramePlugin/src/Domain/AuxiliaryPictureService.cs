/*
 * Stores, loads and deletes pictures as auxiliary files of a project under a string key, handing
 * the storage itself to the injected auxiliary-file handler. The path-based Save first runs the
 * file through PictureHandling.ReducePictureSizeIfNeccessary with a temporary folder, then streams
 * the result into the stream-based Save. LetUserSelectAndSave puts a file selector in front of
 * that path. Reading goes through GetPictureAsByteArray, and TryGetPicture turns those bytes into
 * a WPF Image, treating zero bytes as no picture.
 */
using System.Drawing.Printing;
using System.IO;
using GardeNor.Frame.Plugin.Controls;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Report;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Domain
{
    public class AuxiliaryPictureService : IAuxiliaryPictureService
    {
        private readonly CoDeSys.IAuxiliaryFileHandling auxiliaryFileHandling;
        private readonly IFileSelector fileSelector;

        public AuxiliaryPictureService(IAuxiliaryFileHandling auxiliaryFileHandling, IFileSelector fileSelector)
        {
            this.auxiliaryFileHandling = auxiliaryFileHandling;
            this.fileSelector = fileSelector;
        }

        public void Save(IProject project, string key, string path, bool allowSetDirty)
        {
            // The reduction step receives this folder, so the returned path may lie inside it. The
            // nested usings close the file stream before the folder is disposed.
            using (DisposableFolder temporaryFolder = new DisposableFolder())
            {
                string imagePath = PictureHandling.ReducePictureSizeIfNeccessary(path, temporaryFolder);

                using (FileStream fileStream = File.OpenRead(imagePath))
                {
                    Save(project, key, fileStream, allowSetDirty);
                }
            }
        }

        public void Save(IProject project, string key, Stream stream, bool allowSetDirty)
        {
            this.auxiliaryFileHandling.Save(project, key, stream, allowSetDirty);
        }

        public System.Windows.Controls.Image TryGetPicture(IProject project, string key)
        {
            byte[] data = GetPictureAsByteArray(project, key);
            
            // An empty byte array counts as no stored picture, so callers get null rather than an
            // image built from nothing.
            if (data.Length == 0)
            {
                return null;
            }

            System.Windows.Controls.Image image = PictureHandling.CreateImage(data, null);
            return image;
        }

        public void Delete(IProject project, string key, bool allowSetDirty)
        {
            auxiliaryFileHandling.Delete(project, key, allowSetDirty);
        }

        public byte[] GetPictureAsByteArray(IProject project, string key)
        {
            using (Stream stream = auxiliaryFileHandling.Load(project, key))
            {
                // The buffer is sized from stream.Length, so the stream returned by Load must
                // report its length.
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
            
                return data;
            }
        }

        public void LetUserSelectAndSave(IProject project, string key, string title, string filter, string initialDirectory, bool allowSetDirty)
        {
            string selectedFile = this.fileSelector.Select(title, filter, initialDirectory);
            // If the selector returns no path or a path to a missing file, nothing is saved;
            // File.Exists is false for null or empty strings.
            if(File.Exists(selectedFile))
            {
                Save(project, key, selectedFile, allowSetDirty);
            }
        }
    }
}
