// Stand-in for the host's API: finds editor view factories (classes with a [TypeGuid]); no plug-in
// here registers one for an object type, so only a device has one: the host's device editor.
using System;
using System.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.StandIn
{
    public class ViewFactoryManager : IViewFactoryManager
    {
        public Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes)
        {
            return GetEditorViewFactories(objectType, embeddedObjectTypes).FirstOrDefault();
        }

        public Guid[] GetEditorViewFactories(Type objectType, Type[] embeddedObjectTypes)
        {
            if (typeof(_3S.CoDeSys.DeviceObject.IDeviceObject).IsAssignableFrom(objectType))
                return new[] { DeviceEditorViewFactory.TypeGuid };
            return new Guid[0];
        }

        public IEditorViewFactory GetEditorViewFactory(Guid factoryGuid)
        {
            try
            {
                return ComponentManager.Singleton.CreateInstance(factoryGuid) as IEditorViewFactory;
            }
            catch (TypeNotFoundException)
            {
                return null;
            }
        }
    }
}
