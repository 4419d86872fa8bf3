// Stand-in for the host's API: finds editor view factories (classes with a [TypeGuid]) and which
// of them edit an object type; the stand-in learns the latter through Register.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.StandIn
{
    public class ViewFactoryManager : IViewFactoryManager
    {
        private readonly List<KeyValuePair<Type, Guid>> _factories = new List<KeyValuePair<Type, Guid>>();

        /// <summary>Stand-in's own: the factory edits objects of this type (the first one registered is the default).</summary>
        public void Register(Type objectType, Guid factoryGuid)
        {
            _factories.Add(new KeyValuePair<Type, Guid>(objectType, factoryGuid));
        }

        public Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes)
        {
            return GetEditorViewFactories(objectType, embeddedObjectTypes).FirstOrDefault();
        }

        public Guid[] GetEditorViewFactories(Type objectType, Type[] embeddedObjectTypes)
        {
            return _factories.Where(f => f.Key.IsAssignableFrom(objectType)).Select(f => f.Value).ToArray();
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
