// Stand-in for the host's API: which applications are logged in. There is no device to log in
// to here; Login and Logout stand for the host's online commands.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Online;

namespace _3S.CoDeSys.StandIn
{
    public class OnlineManager : IOnlineManager
    {
        private readonly Dictionary<Guid, OnlineApplication> _applications = new Dictionary<Guid, OnlineApplication>();

        public IOnlineApplication GetApplication(Guid applicationGuid)
        {
            OnlineApplication application;
            if (!_applications.TryGetValue(applicationGuid, out application))
            {
                application = new OnlineApplication(applicationGuid);
                _applications.Add(applicationGuid, application);
            }
            return application;
        }

        public void Login(Guid applicationGuid)
        {
            ((OnlineApplication)GetApplication(applicationGuid)).IsLoggedIn = true;
        }

        public void Logout(Guid applicationGuid)
        {
            ((OnlineApplication)GetApplication(applicationGuid)).IsLoggedIn = false;
        }

        private class OnlineApplication : IOnlineApplication
        {
            public OnlineApplication(Guid applicationGuid)
            {
                ApplicationGuid = applicationGuid;
            }

            public Guid ApplicationGuid { get; private set; }
            public bool IsLoggedIn { get; set; }
        }
    }
}
