// Stand-in for the host's API: an open project; Save writes it back in the stand-in's XML format.
// It turns dirty when the object manager changes one of its objects or its auxiliary files.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class Project : IProject
    {
        private readonly ProjectManager _manager;
        private readonly Guid[] _attributes;
        private string _path;
        private bool _dirty;
        private ISVNode[] _selected = new ISVNode[0];

        internal Project(ProjectManager manager, int handle, string path, bool primary)
            : this(manager, handle, path, primary, new Guid[0])
        {
        }

        internal Project(ProjectManager manager, int handle, string path, bool primary, Guid[] attributes)
        {
            _manager = manager;
            Handle = handle;
            _path = path;
            Primary = primary;
            _attributes = attributes ?? new Guid[0];
            Services.ObjectManager.ObjectAdded += (s, e) => Changed(e.ProjectHandle);
            Services.ObjectManager.ObjectModified += (s, e) => Changed(e.ProjectHandle);
            Services.ObjectManager.ObjectRemoved += (s, e) => Changed(e.ProjectHandle);
        }

        public event ProjectChangedEventHandler PathChanged;

        public event ProjectChangedEventHandler DirtyChanged;

        public int Handle { get; private set; }

        public string Id { get; } = Guid.NewGuid().ToString();

        public string Path
        {
            get { return _path; }
            set
            {
                if (_path == value)
                    return;
                _path = value;
                if (PathChanged != null)
                    PathChanged(this);
            }
        }

        public bool Primary { get; internal set; }

        public bool Dirty
        {
            get { return _dirty; }
            private set
            {
                if (_dirty == value)
                    return;
                _dirty = value;
                if (DirtyChanged != null)
                    DirtyChanged(this);
            }
        }

        public ISVNode[] SelectedSVNodes
        {
            get { return _selected; }
            set { _selected = value ?? new ISVNode[0]; }
        }

        public void SelectSVNode(ISVNode node, bool bSelect)
        {
            var selected = _selected.Where(n => n.ObjectGuid != node.ObjectGuid).ToList();
            if (bSelect)
                selected.Add(node);
            _selected = selected.ToArray();
        }

        public bool HasAttribute(Guid attribute)
        {
            return _attributes.Contains(attribute) || (attribute == ProjectAttributes.Primary && Primary);
        }

        public void SetDirty()
        {
            Dirty = true;
        }

        private System.Guid _activeApplication;

        /// <summary>Until one is set, the project's first application is the active one.</summary>
        public System.Guid ActiveApplication
        {
            get
            {
                if (_activeApplication == System.Guid.Empty)
                    foreach (System.Guid guid in Services.ObjectManager.GetAllObjects(Handle))
                        if (Services.ObjectManager.GetObjectToRead(Handle, guid).Object is ApplicationObject.IApplicationObject)
                            return guid;
                return _activeApplication;
            }
            set { _activeApplication = value; }
        }

        public bool Save()
        {
            if (HasAttribute(ProjectAttributes.ReadOnly))
                return false;
            Services.ObjectManager.RaiseProjectSaving(Handle);
            ProjectFileWriter.Write(Handle, Path);
            Dirty = false;
            return true;
        }

        public void Close()
        {
            Services.ObjectManager.CloseProject(Handle);
            _manager.Closed(this);
        }

        private void Changed(int projectHandle)
        {
            if (projectHandle == Handle && _manager.OpenProjects.Contains(this))
                Dirty = true;
        }
    }
}
