// Stand-in for the host's API: the object manager's record of one project object.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class MetaObject : IMetaObject, IMetaObjectStub
    {
        internal readonly List<Guid> Children = new List<Guid>();

        internal MetaObject(int projectHandle, Guid objectGuid, Guid parentGuid, IObject obj, string name)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
            ParentObjectGuid = parentGuid;
            Object = obj;
            Name = name;
            obj.MetaObject = this;
        }

        public IObject Object { get; private set; }

        public string Name { get; internal set; }

        public Guid ObjectGuid { get; private set; }

        public Guid ParentObjectGuid { get; private set; }

        public Guid[] SubObjectGuids
        {
            get { return Children.ToArray(); }
        }

        public int ProjectHandle { get; private set; }

        public int Index
        {
            get { return Services.ObjectManager.IndexOf(this); }
        }

        public IObjectProperty[] Properties
        {
            get { return new List<IObjectProperty>(_properties.Values).ToArray(); }
        }

        public Type ObjectType
        {
            get { return Object.GetType(); }
        }

        public Type[] EmbeddedObjectTypes
        {
            get { return new Type[0]; }
        }

        private readonly Dictionary<Guid, IObjectProperty> _properties = new Dictionary<Guid, IObjectProperty>();

        /// <summary>The property whose class has this [TypeGuid], or null.</summary>
        public IObjectProperty GetProperty(Guid propertyTypeGuid)
        {
            IObjectProperty property;
            return _properties.TryGetValue(propertyTypeGuid, out property) ? property : null;
        }

        /// <summary>Adds the property under its class's [TypeGuid], replacing one of the same kind.</summary>
        public void AddProperty(IObjectProperty property)
        {
            var attribute = (Core.Components.TypeGuidAttribute)Attribute.GetCustomAttribute(property.GetType(), typeof(Core.Components.TypeGuidAttribute));
            if (attribute == null)
                throw new ArgumentException("The property class has no [TypeGuid]: " + property.GetType());
            _properties[attribute.Guid] = property;
        }
    }
}
