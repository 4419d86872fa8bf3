using System;
using System.IO;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    /// <summary>
    /// This Service saves or load nonstandard data to or from a CODESYS .project archiv
    /// </summary>
    public class AuxiliaryFileHandling : IAuxiliaryFileHandling
    {
        /// <summary>
        /// Saves additional data to a .project archiv
        /// </summary>
        public void Save(IProject project, string key, Stream stream, bool allowSetDirty)
        {
            if (stream != null)
            {
                // The stream is rewound before it is handed over, so a caller that has just
                // written to it need not seek back.
                stream.Position = 0;
            }

            // A null stream is what Delete uses to remove an entry.
            GetObjectManager().PutAuxiliaryFileEntry(project.Handle, key, stream);
            
            if (allowSetDirty)
            {
                project.SetDirty();
            }
        }

        /// <summary>
        /// Loads additional data from a .project archiv
        /// </summary>
        public Stream Load(IProject project, string key)
        {
            // Always returns a stream; it is empty when the key is missing or reading fails, and
            // it is rewound for the caller.
            var stream = new MemoryStream();

            try
            {
                if (GetObjectManager().ExistsAuxiliaryFileEntry(project.Handle, key))
                    GetObjectManager().GetAuxiliaryFileEntry(project.Handle, key, stream);
                stream.Position = 0;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return stream;
        }

        private static IObjectManager GetObjectManager()
        {
            return (IObjectManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof (IObjectManager).FullName);
        }

        /// <summary>
        /// Deletes additional data from a .project archiv
        /// </summary>
        public void Delete(IProject project, string key, bool allowSetDirty)
        {
            try
            {
                // Deletion writes a null entry, and it can set the project dirty just like Save.
                if (GetObjectManager().ExistsAuxiliaryFileEntry(project.Handle, key))
                    Save(project, key, null, allowSetDirty);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
