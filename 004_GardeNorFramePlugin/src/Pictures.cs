/*
 * Gives access to two pictures stored with a project: the project picture and the machine layout
 * picture. Each getter builds a new Picture bound to its key. Its service is given a factory for a
 * hidden meta object that names the auxiliary file, plus a file selector dialog for picking
 * images. Picture only forwards every call to that service with its key filled in, so callers pass
 * just the project and options.
 */
using System.IO;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin
{
    public class Pictures
    {
        /// <summary>
        /// Fixes the key for one picture slot; all storing, deleting and loading is done by the
        /// service.
        /// </summary>
        private class Picture : IPicture
        {
            private readonly string key;
            private readonly IAuxiliaryPictureService service;

            public Picture(string key, IAuxiliaryPictureService service)
            {
                this.key = key;
                this.service = service;
            }

            public void Save(IProject project, Stream stream, bool allowSetDirty)
            {
                service.Save(project, key, stream, allowSetDirty);
            }

            public void Delete(IProject project, bool allowSetDirty)
            {
                service.Delete(project, key, allowSetDirty);
            }

            public byte[] GetPictureAsByteArray(IProject project)
            {
                return service.GetPictureAsByteArray(project, key);
            }

            public void LetUserSelectAndSave(IProject project, string title, string filter, string initialDirectory, bool allowSetDirty)
            {
                service.LetUserSelectAndSave(project, key, title, filter, initialDirectory, allowSetDirty);
            }
        }

        /// <summary>
        /// Each key is used both as the service key and as KeyForAuxiliaryFile on the meta object,
        /// so the two always match.
        /// </summary>
        public const string PROJECT_PICTURE_KEY = "ProjectInformationProjectPicture";
        public const string LAYOUT_PICTURE_KEY = "MachineLayoutPicture";


        #region Project Picture

        public static IPicture GetProjectPicture()
        {
            // The meta object is passed as a factory rather than an instance, so every call of the
            // factory makes a new one.
            return CreatePicture(PROJECT_PICTURE_KEY, () => new CustomHiddenMetaObject
                {
                    LocalizationKeyForDisplayName = "Report:DisplayNameForProjectPicture",
                    KeyForAuxiliaryFile = PROJECT_PICTURE_KEY
                });
        }


        #endregion

        #region Layout Picture

        public static IPicture GetLayoutPicture()
        {
            return CreatePicture(LAYOUT_PICTURE_KEY, () => new CustomHiddenMetaObject
                {
                    LocalizationKeyForDisplayName = "Report:DisplayNameForLayoutPicture",
                    KeyForAuxiliaryFile = LAYOUT_PICTURE_KEY
                });
        }

        #endregion

        /// <summary>
        /// Every call builds a new service chain, and nothing is cached between calls.
        /// </summary>
        private static Picture CreatePicture(string key, System.Func<_3S.CoDeSys.Core.Objects.IObject> createMetaObject)
        {
            return new Picture(key, new AuxiliaryPictureService(
                new AuxiliaryFileHandlingWithMetaMetaObject(
                    createMetaObject),
                new FileSelectorDialog()));
        }
    }
}
