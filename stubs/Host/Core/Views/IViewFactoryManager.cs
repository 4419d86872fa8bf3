// Stand-in for the host's API: finds the editor view factories for an object type.
using System;

namespace _3S.CoDeSys.Core.Views
{
    public interface IViewFactoryManager
    {
        Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes);
        Guid[] GetEditorViewFactories(Type objectType, Type[] embeddedObjectTypes);
        IEditorViewFactory GetEditorViewFactory(Guid factoryGuid);
    }
}
