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
    }
}
