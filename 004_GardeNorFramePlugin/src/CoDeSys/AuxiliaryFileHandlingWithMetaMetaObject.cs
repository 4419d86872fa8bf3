/*
 * Adds a companion CODESYS object to the plain auxiliary file storage. Save and Delete first act
 * on the file through AuxiliaryFileHandling, then make sure objects registered under the same key
 * exist or are removed. Load only reads the file.
 */
using System;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using GardeNor.Frame.Plugin.Domain;
using IProject = GardeNor.Frame.Plugin.Domain.IProject;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    internal class AuxiliaryFileHandlingWithMetaMetaObject : IAuxiliaryFileHandling
    {
        private readonly Func<IObject> createMetaObject;
        private readonly IAuxiliaryFileHandling fileHandling = new AuxiliaryFileHandling();

        public AuxiliaryFileHandlingWithMetaMetaObject(Func<IObject> createMetaObject)
        {
            this.createMetaObject = createMetaObject;
        }

        public void Save(IProject project, string key, Stream stream, bool allowSetDirty)
        {
            fileHandling.Save(project, key, stream, allowSetDirty);

            // The object is created only when the object manager finds none for the key, so
            // repeated saves keep a single object, and createMetaObject runs only in that case.
            if(GetObjects(project, key).Length == 0)
                SystemInstances.ObjectMgr.AddObject(project.Handle, Guid.Empty, Guid.NewGuid(), createMetaObject(), key, 0);
        }

        private static Guid[] GetObjects(IProject project, string key)
        {
            return SystemInstances.ObjectMgr.GetAllObjects(project.Handle, key);
        }

        public Stream Load(IProject project, string key)
        {
            return fileHandling.Load(project, key);
        }

        public void Delete(IProject project, string key, bool allowSetDirty)
        {
            fileHandling.Delete(project, key, allowSetDirty);
            // Removes every object found for the key, not just the first one.
            GetObjects(project, key).ToList().ForEach(guid => SystemInstances.ObjectMgr.RemoveObject(project.Handle, guid));
        }
    }
}
