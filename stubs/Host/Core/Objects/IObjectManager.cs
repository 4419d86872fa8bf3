// Stand-in for the host's API: the object manager holds each project's objects as a tree of meta objects.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IObjectManager
    {
        IMetaObject GetObjectToRead(int projectHandle, Guid objectGuid);

        IMetaObject GetObjectToModify(int projectHandle, Guid objectGuid);

        void SetObject(IMetaObject metaObject, bool bRefresh, object hint);

        IMetaObjectStub GetMetaObjectStub(int projectHandle, Guid objectGuid);

        bool ExistsObject(int projectHandle, Guid objectGuid);

        Guid[] GetAllObjects(int projectHandle);

        Guid[] GetAllObjects(int projectHandle, string name);

        /// <summary>Adds an object under parentGuid (Guid.Empty: top level) at index (-1: last).</summary>
        Guid AddObject(int projectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string name, int index);

        void RemoveObject(int projectHandle, Guid objectGuid);

        void RenameObject(int projectHandle, Guid objectGuid, string name);

        IStructuredView GetStructuredView(int projectHandle, Guid viewGuid);

        IUndoManager GetUndoManager(int projectHandle);

        void SetObject(IMetaObject metaObject, bool bRefresh);

        /// <summary>The object's path, e.g. "Device.Application.PLC_PRG".</summary>
        string GetFullName(int projectHandle, Guid objectGuid);

        /// <summary>Stores the stream's bytes as a file kept with the project; a null stream deletes it.</summary>
        void PutAuxiliaryFileEntry(int projectHandle, string stName, System.IO.Stream stream);

        /// <summary>Copies the stored file into the stream.</summary>
        void GetAuxiliaryFileEntry(int projectHandle, string stName, System.IO.Stream stream);

        bool ExistsAuxiliaryFileEntry(int projectHandle, string stName);

        event ProjectSavingEventHandler ProjectSaving;

        event ProjectClosingEventHandler ProjectClosing;

        event ProjectClosedEventHandler ProjectClosed;

        event ObjectModifiedEventHandler ObjectModified;

        event ObjectRemovedEventHandler ObjectRemoved;
    }
}
