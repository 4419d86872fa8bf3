// Stand-in for the host's API: an object of a project with its place in the project tree.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IMetaObjectStub
    {
        string Name { get; }

        Guid ObjectGuid { get; }

        Guid ParentObjectGuid { get; }

        Guid[] SubObjectGuids { get; }

        int ProjectHandle { get; }

        Type ObjectType { get; }

        /// <summary>Types of the objects embedded in this one.</summary>
        Type[] EmbeddedObjectTypes { get; }
    }

    public interface IMetaObject
    {
        IObject Object { get; }

        string Name { get; }

        Guid ObjectGuid { get; }

        Guid ParentObjectGuid { get; }

        Guid[] SubObjectGuids { get; }

        int ProjectHandle { get; }

        /// <summary>Position among the parent's children.</summary>
        int Index { get; }

        /// <summary>The property of this type GUID, or null.</summary>
        IObjectProperty GetProperty(Guid propertyTypeGuid);

        void AddProperty(IObjectProperty property);

        /// <summary>The properties attached to the object (e.g. its build property).</summary>
        IObjectProperty[] Properties { get; }
    }
}
