// Stand-in for the host's API: an application of a PLC logic (read from and written to the project file).
using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    [Core.Components.TypeGuid("{639B491F-5557-464c-AF91-1471BAC9F549}")]
    public class PlcApplication : ProjectObject, IApplicationObject
    {
        /// <summary>The application runs under its own guid.</summary>
        public Guid ApplicationGuid
        {
            get { return MetaObject.ObjectGuid; }
        }

        /// <summary>The nearest application above this one; Guid.Empty for none.</summary>
        public Guid ParentApplicationGuid
        {
            get { return FindAbove(o => o is IApplicationObject); }
        }

        /// <summary>The device above the PLC logic the application belongs to.</summary>
        public Guid DeviceGuid
        {
            get { return FindAbove(o => o is IDeviceObject); }
        }

        private Guid FindAbove(Func<IObject, bool> match)
        {
            for (IMetaObject meta = Parent(MetaObject); meta != null; meta = Parent(meta))
                if (match(meta.Object))
                    return meta.ObjectGuid;
            return Guid.Empty;
        }

        private static IMetaObject Parent(IMetaObject meta)
        {
            return meta.ParentObjectGuid == Guid.Empty ? null : Services.ObjectManager.GetObjectToRead(meta.ProjectHandle, meta.ParentObjectGuid);
        }
    }
}
