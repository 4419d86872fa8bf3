// Stand-in for the host's API: the stand-in's own registry of the host's service instances.
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public static class Services
    {
        public static readonly ObjectManager ObjectManager = new ObjectManager();

        public static readonly MessageStorage MessageStorage = new MessageStorage();

        public static readonly DeviceManager DeviceManager = new DeviceManager();

        public static readonly DeviceRepository DeviceRepository = new DeviceRepository();

        public static readonly Engine Engine = new Engine();

        public static readonly TargetSettingsManager TargetSettingsManager = new TargetSettingsManager();

        public static readonly OnlineManager OnlineManager = new OnlineManager();

        public static readonly LanguageModelManager LanguageModelManager = new LanguageModelManager();

        public static readonly OptionStorage OptionStorage = new OptionStorage();

        public static readonly DeviceController DeviceController = new DeviceController();

        static Services()
        {
            // A changed object of an application makes that application's build out of date.
            ObjectManager.ObjectModified += (s, e) => ApplicationChanged(e.ProjectHandle, e.ObjectGuid);
            ObjectManager.ObjectAdded += (s, e) => ApplicationChanged(e.ProjectHandle, e.ObjectGuid);
        }

        private static void ApplicationChanged(int projectHandle, Guid objectGuid)
        {
            for (IMetaObject meta = ObjectManager.GetObjectToRead(projectHandle, objectGuid); meta != null;
                 meta = meta.ParentObjectGuid == Guid.Empty ? null : ObjectManager.GetObjectToRead(projectHandle, meta.ParentObjectGuid))
                if (meta.Object is ApplicationObject.IApplicationObject)
                    LanguageModelManager.Changed(meta.ObjectGuid);
        }

        internal static void Register(InstanceFactory factory)
        {
            factory.RegisterSystemInstance(typeof(IObjectManager), () => ObjectManager);
            factory.RegisterSystemInstance(typeof(IDeviceManager), () => DeviceManager);
            factory.RegisterSystemInstance(typeof(IDeviceRepository), () => DeviceRepository);
            factory.RegisterSystemInstance(typeof(IEngine), () => Engine);
            factory.RegisterSystemInstance(typeof(IDeviceController), () => DeviceController);
            factory.RegisterSystemInstance(typeof(LibManObject.ILibraryLoader), () => new LibraryLoader());
        }
    }
}
