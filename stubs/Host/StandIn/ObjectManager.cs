// Stand-in for the host's API: a working in-memory object manager holding projects of meta objects
// with parent and child guids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class ObjectManager : IObjectManager
    {
        private readonly Dictionary<int, Dictionary<Guid, MetaObject>> _projects = new Dictionary<int, Dictionary<Guid, MetaObject>>();
        private readonly Dictionary<int, List<Guid>> _topLevel = new Dictionary<int, List<Guid>>();
        private readonly Dictionary<int, UndoManager> _undoManagers = new Dictionary<int, UndoManager>();
        private readonly Dictionary<int, Dictionary<string, byte[]>> _auxiliaryFiles = new Dictionary<int, Dictionary<string, byte[]>>();
        private readonly Dictionary<int, MetaObject> _workspaces = new Dictionary<int, MetaObject>();
        private int _nextHandle = 1;

        /// <summary>The object guid of each project's workspace object, which keeps the project options outside the object tree.</summary>
        public static readonly Guid WorkspaceGuid = new Guid("{6470A90F-B7CB-43ac-9AE5-94B2338B4573}");

        /// <summary>Stand-in's own: an object was added (the stand-in's projects and applications follow it).</summary>
        public event ObjectEventHandler ObjectAdded;
        public event ObjectModifiedEventHandler ObjectModified;
        public event ObjectRemovedEventHandler ObjectRemoved;
        public event ProjectSavingEventHandler ProjectSaving;
        public event ProjectClosingEventHandler ProjectClosing;
        public event ProjectClosedEventHandler ProjectClosed;

        /// <summary>Stand-in's own: a new empty project; returns its handle.</summary>
        public int CreateProject()
        {
            int handle = _nextHandle++;
            _projects[handle] = new Dictionary<Guid, MetaObject>();
            _topLevel[handle] = new List<Guid>();
            _auxiliaryFiles[handle] = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            _workspaces[handle] = new MetaObject(handle, WorkspaceGuid, Guid.Empty, new Workspace(), "Workspace");
            return handle;
        }

        /// <summary>Stand-in's own: forgets a closed project.</summary>
        public void CloseProject(int projectHandle)
        {
            if (ProjectClosing != null)
                ProjectClosing(this, new ProjectClosingEventArgs(projectHandle));
            _projects.Remove(projectHandle);
            _topLevel.Remove(projectHandle);
            _auxiliaryFiles.Remove(projectHandle);
            _workspaces.Remove(projectHandle);
            _undoManagers.Remove(projectHandle);
            if (ProjectClosed != null)
                ProjectClosed(this, new ProjectClosedEventArgs(projectHandle));
        }

        /// <summary>The project is about to be written to its file.</summary>
        public void RaiseProjectSaving(int projectHandle)
        {
            if (ProjectSaving != null)
                ProjectSaving(this, new ProjectSavingEventArgs(projectHandle));
        }

        /// <summary>The names of the project's auxiliary files, as the project file stores them.</summary>
        public IDictionary<string, byte[]> AuxiliaryFiles(int projectHandle)
        {
            Dictionary<string, byte[]> files;
            return _auxiliaryFiles.TryGetValue(projectHandle, out files) ? files : new Dictionary<string, byte[]>();
        }

        public void PutAuxiliaryFileEntry(int projectHandle, string stName, Stream stream)
        {
            Dictionary<string, byte[]> files;
            if (!_auxiliaryFiles.TryGetValue(projectHandle, out files))
                throw new ArgumentException("No project with the handle " + projectHandle);
            if (stream == null)
            {
                files.Remove(stName);
                return;
            }
            var data = new MemoryStream();
            stream.CopyTo(data);
            files[stName] = data.ToArray();
        }

        public void GetAuxiliaryFileEntry(int projectHandle, string stName, Stream stream)
        {
            byte[] data;
            if (!AuxiliaryFiles(projectHandle).TryGetValue(stName, out data))
                throw new FileNotFoundException("No auxiliary file " + stName);
            stream.Write(data, 0, data.Length);
        }

        public bool ExistsAuxiliaryFileEntry(int projectHandle, string stName)
        {
            return AuxiliaryFiles(projectHandle).ContainsKey(stName);
        }

        public string GetFullName(int projectHandle, Guid objectGuid)
        {
            MetaObject meta = Find(projectHandle, objectGuid);
            if (meta == null)
                throw new InvalidObjectGuidException(projectHandle, objectGuid);
            return meta.ParentObjectGuid == Guid.Empty ? meta.Name : GetFullName(projectHandle, meta.ParentObjectGuid) + "." + meta.Name;
        }

        /// <summary>Stand-in's own: the top-level objects of a project, in order.</summary>
        public Guid[] GetTopLevelObjects(int projectHandle)
        {
            return Project(projectHandle) == null ? new Guid[0] : _topLevel[projectHandle].ToArray();
        }

        public IMetaObject GetObjectToRead(int projectHandle, Guid objectGuid)
        {
            return Find(projectHandle, objectGuid);
        }

        /// <summary>
        /// The meta object returned here is the same instance GetObjectToRead gives and the project
        /// keeps, so edits to its object take effect at once, while in the host an object to modify
        /// only reaches the project when it is passed back to SetObject.
        /// </summary>
        public IMetaObject GetObjectToModify(int projectHandle, Guid objectGuid)
        {
            return Find(projectHandle, objectGuid);
        }

        /// <summary>
        /// This stub stores nothing and ignores bRefresh: it only raises ObjectModified with the
        /// hint, unlike the host, where SetObject writes the modified object back into the project.
        /// </summary>
        public void SetObject(IMetaObject metaObject, bool bRefresh, object hint)
        {
            if (metaObject != null && ObjectModified != null)
                ObjectModified(this, new ObjectModifiedEventArgs(metaObject.ProjectHandle, metaObject.ObjectGuid, hint));
        }

        public void SetObject(IMetaObject metaObject, bool bRefresh)
        {
            SetObject(metaObject, bRefresh, null);
        }

        public IMetaObjectStub GetMetaObjectStub(int projectHandle, Guid objectGuid)
        {
            return Find(projectHandle, objectGuid);
        }

        public bool ExistsObject(int projectHandle, Guid objectGuid)
        {
            return Find(projectHandle, objectGuid) != null;
        }

        public Guid[] GetAllObjects(int projectHandle)
        {
            var project = Project(projectHandle);
            return project == null ? new Guid[0] : project.Keys.ToArray();
        }

        public Guid[] GetAllObjects(int projectHandle, string name)
        {
            var project = Project(projectHandle);
            return project == null ? new Guid[0] : project.Values.Where(m => m.Name == name).Select(m => m.ObjectGuid).ToArray();
        }

        public Guid AddObject(int projectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string name, int index)
        {
            var project = Project(projectHandle);
            if (project == null)
                throw new ArgumentException("No project with the handle " + projectHandle);
            if (objectGuid == Guid.Empty)
                objectGuid = Guid.NewGuid();
            List<Guid> siblings = parentGuid == Guid.Empty ? _topLevel[projectHandle] : project[parentGuid].Children;
            project.Add(objectGuid, new MetaObject(projectHandle, objectGuid, parentGuid, obj, name));
            siblings.Insert(index < 0 || index > siblings.Count ? siblings.Count : index, objectGuid);
            ((UndoManager)GetUndoManager(projectHandle)).Added(objectGuid);
            if (ObjectAdded != null)
                ObjectAdded(this, new ObjectEventArgs(projectHandle, objectGuid));
            return objectGuid;
        }

        public void RemoveObject(int projectHandle, Guid objectGuid)
        {
            MetaObject meta = Find(projectHandle, objectGuid);
            if (meta == null)
                return;
            foreach (Guid child in meta.SubObjectGuids)
                RemoveObject(projectHandle, child);
            SiblingsOf(meta).Remove(objectGuid);
            _projects[projectHandle].Remove(objectGuid);
            if (ObjectRemoved != null)
                ObjectRemoved(this, new ObjectRemovedEventArgs(meta));
        }

        public void RenameObject(int projectHandle, Guid objectGuid, string name)
        {
            MetaObject meta = Find(projectHandle, objectGuid);
            if (meta == null)
                return;
            meta.Name = name;
            SetObject(meta, true, null);
        }

        public IUndoManager GetUndoManager(int projectHandle)
        {
            UndoManager undoManager;
            if (!_undoManagers.TryGetValue(projectHandle, out undoManager))
                _undoManagers[projectHandle] = undoManager = new UndoManager(projectHandle);
            return undoManager;
        }

        /// <summary>
        /// viewGuid is ignored here: every call gives a new StructuredView for the project handle,
        /// whereas the host gives the view that the guid identifies.
        /// </summary>
        public IStructuredView GetStructuredView(int projectHandle, Guid viewGuid)
        {
            return new StructuredView(this, projectHandle);
        }

        internal int IndexOf(MetaObject meta)
        {
            return Project(meta.ProjectHandle) == null ? -1 : SiblingsOf(meta).IndexOf(meta.ObjectGuid);
        }

        private List<Guid> SiblingsOf(MetaObject meta)
        {
            return meta.ParentObjectGuid == Guid.Empty
                ? _topLevel[meta.ProjectHandle]
                : _projects[meta.ProjectHandle][meta.ParentObjectGuid].Children;
        }

        private MetaObject Find(int projectHandle, Guid objectGuid)
        {
            var project = Project(projectHandle);
            MetaObject meta;
            if (objectGuid == WorkspaceGuid && _workspaces.TryGetValue(projectHandle, out meta))
                return meta;
            return project != null && project.TryGetValue(objectGuid, out meta) ? meta : null;
        }

        private Dictionary<Guid, MetaObject> Project(int projectHandle)
        {
            Dictionary<Guid, MetaObject> project;
            return _projects.TryGetValue(projectHandle, out project) ? project : null;
        }
    }
}
