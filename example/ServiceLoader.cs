using System;
using _3S.CoDeSys.Core.Components;
using Zallanex.Automation.OEM.ServicesInterface;

namespace Example
{
    /// <summary>
    /// Starts the service plug-ins as the loader does: each IMXXXServices class is created through
    /// the component manager, then Init is called on all and InitAfterUI once the user interface exists.
    /// </summary>
    public static class ServiceLoader
    {
        private static bool _started;

        public static void Start()
        {
            if (_started)
                return;
            _started = true;
            var services = Array.ConvertAll(ComponentManager.Singleton.FindTypeGuids(typeof(IMXXXServices)),
                guid => (IMXXXServices)ComponentManager.Singleton.CreateInstance(guid));
            foreach (IMXXXServices service in services)
                service.Init();
            foreach (IMXXXServices service in services)
                service.InitAfterUI();
        }
    }
}
