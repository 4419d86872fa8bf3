// Stand-in for the host's API: hands out the host's service instances by their interface's full name.
using System;
using System.Collections.Generic;

namespace _3S.CoDeSys.Core.Components
{
    public class InstanceFactory
    {
        private readonly Dictionary<string, Func<object>> _systemInstances = new Dictionary<string, Func<object>>();

        public InstanceFactory()
        {
            StandIn.Services.Register(this);
        }

        public object GetSystemInstance(string typeFullName)
        {
            Func<object> create;
            return _systemInstances.TryGetValue(typeFullName, out create) ? create() : null;
        }

        public object CreateInstance(Guid typeGuid, NewestVersionConstraint constraint)
        {
            return ComponentManager.Singleton.CreateInstance(typeGuid);
        }

        /// <summary>Stand-in's own: registers a host service under the full name of its interface.</summary>
        public void RegisterSystemInstance(Type serviceInterface, Func<object> instance)
        {
            _systemInstances[serviceInterface.FullName] = instance;
        }
    }
}
