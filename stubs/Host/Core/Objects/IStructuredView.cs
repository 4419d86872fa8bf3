// Stand-in for the host's API: a view of a project's objects as a tree (e.g. the device view).
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IStructuredView
    {
        /// <summary>The node of the object, or null when it is not in the view.</summary>
        ISVNode GetNode(Guid objectGuid);

        ISVNode[] Children { get; }

        int ChildCount { get; }

        /// <summary>Adds an object at the top of the view.</summary>
        ISVNode AddObject(Guid objectGuid, IObject obj, string stName);

        /// <summary>Removes the nodes' objects from the project.</summary>
        void Remove(ISVNode[] nodes);
    }

    public interface ISVNode
    {
        Guid ObjectGuid { get; }

        string Name { get; }

        /// <summary>Position among the siblings in the view.</summary>
        int Index { get; }

        ISVNode Parent { get; }

        ISVNode[] Children { get; }

        IStructuredView StructuredView { get; }

        IMetaObject GetObjectToRead();

        IMetaObjectStub GetMetaObjectStub();

        Type ObjectType { get; }

        bool IsFolder { get; }

        /// <summary>Adds an object below this node at the index (-1: last).</summary>
        ISVNode AddObject(Guid objectGuid, IObject obj, string stName, int nIndex);

        /// <summary>The node's path in the view, e.g. "Device.Application".</summary>
        string GetFullName();
    }
}
