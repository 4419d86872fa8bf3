// Stand-in for the host's API: a structured view showing a project's objects as they stand in the
// object manager's tree.
using System;
using System.Linq;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class StructuredView : IStructuredView
    {
        private readonly ObjectManager _objectManager;
        private readonly int _projectHandle;

        internal StructuredView(ObjectManager objectManager, int projectHandle)
        {
            _objectManager = objectManager;
            _projectHandle = projectHandle;
        }

        public ISVNode GetNode(Guid objectGuid)
        {
            return _objectManager.ExistsObject(_projectHandle, objectGuid) ? new Node(this, objectGuid) : null;
        }

        public ISVNode[] Children
        {
            get { return _objectManager.GetTopLevelObjects(_projectHandle).Select(g => (ISVNode)new Node(this, g)).ToArray(); }
        }

        public int ChildCount
        {
            get { return Children.Length; }
        }

        public ISVNode AddObject(Guid objectGuid, IObject obj, string stName)
        {
            return new Node(this, _objectManager.AddObject(_projectHandle, Guid.Empty, objectGuid, obj, stName, -1));
        }

        public void Remove(ISVNode[] nodes)
        {
            foreach (ISVNode node in nodes)
                _objectManager.RemoveObject(_projectHandle, node.ObjectGuid);
        }

        private class Node : ISVNode
        {
            private readonly StructuredView _view;

            public Node(StructuredView view, Guid objectGuid)
            {
                _view = view;
                ObjectGuid = objectGuid;
            }

            public Guid ObjectGuid { get; private set; }

            private IMetaObject Meta
            {
                get { return _view._objectManager.GetObjectToRead(_view._projectHandle, ObjectGuid); }
            }

            public string Name
            {
                get { return Meta.Name; }
            }

            public int Index
            {
                get { return Meta.Index; }
            }

            public ISVNode Parent
            {
                get { return Meta.ParentObjectGuid == Guid.Empty ? null : new Node(_view, Meta.ParentObjectGuid); }
            }

            public ISVNode[] Children
            {
                get { return Meta.SubObjectGuids.Select(g => (ISVNode)new Node(_view, g)).ToArray(); }
            }

            public IStructuredView StructuredView
            {
                get { return _view; }
            }

            public IMetaObject GetObjectToRead()
            {
                return Meta;
            }

            public IMetaObjectStub GetMetaObjectStub()
            {
                return _view._objectManager.GetMetaObjectStub(_view._projectHandle, ObjectGuid);
            }

            public Type ObjectType
            {
                get { return Meta.Object.GetType(); }
            }

            public bool IsFolder
            {
                get { return Meta.Object is ExternalFileObject.IFolderObject; }
            }

            public ISVNode AddObject(Guid objectGuid, IObject obj, string stName, int nIndex)
            {
                return new Node(_view, _view._objectManager.AddObject(_view._projectHandle, ObjectGuid, objectGuid, obj, stName, nIndex));
            }

            public string GetFullName()
            {
                return _view._objectManager.GetFullName(_view._projectHandle, ObjectGuid);
            }
        }
    }
}
