// Stand-in for the host's API: events of the object manager.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public delegate void ObjectModifiedEventHandler(object sender, ObjectModifiedEventArgs e);

    public delegate void ObjectRemovedEventHandler(object sender, ObjectRemovedEventArgs e);

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(int projectHandle, Guid objectGuid)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; private set; }

        public Guid ObjectGuid { get; private set; }
    }

    public class ObjectModifiedEventArgs : ObjectEventArgs
    {
        public ObjectModifiedEventArgs(int projectHandle, Guid objectGuid, object hint)
            : base(projectHandle, objectGuid)
        {
            Hint = hint;
        }

        public object Hint { get; private set; }
    }

    public class ObjectRemovedEventArgs : ObjectEventArgs
    {
        public ObjectRemovedEventArgs(IMetaObject metaObject)
            : base(metaObject.ProjectHandle, metaObject.ObjectGuid)
        {
            MetaObject = metaObject;
        }

        public IMetaObject MetaObject { get; private set; }
    }
}
