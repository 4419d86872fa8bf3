// Stand-in for the host's API: the online manager. It stands in for the controllers: each device
// guid gets one simulated controller (OnlineDevice) with an in-memory file system, each
// application guid one application that logs in, is downloaded, starts and stops. The host's
// online commands call Login/Logout/Download/Start/Stop.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Online;

namespace _3S.CoDeSys.StandIn
{
    public class OnlineManager : IOnlineManager
    {
        private readonly Dictionary<Guid, OnlineApplication> _applications = new Dictionary<Guid, OnlineApplication>();
        private readonly Dictionary<Guid, OnlineDevice> _devices = new Dictionary<Guid, OnlineDevice>();

        public event OnlineEventHandler AfterApplicationLogin;
        public event OnlineEventHandler AfterApplicationLogout;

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

        public IOnlineDevice GetOnlineDevice(Guid deviceGuid)
        {
            if (deviceGuid == Guid.Empty)
                return null;
            OnlineDevice device;
            if (!_devices.TryGetValue(deviceGuid, out device))
                _devices[deviceGuid] = device = new OnlineDevice();
            return device;
        }

        /// <summary>The controllers met so far, by device guid.</summary>
        public IEnumerable<KeyValuePair<Guid, OnlineDevice>> Controllers
        {
            get { return _devices; }
        }

        public IGateway[] GetGateways()
        {
            return new IGateway[] { new Gateway() };
        }

        public void Login(Guid applicationGuid)
        {
            var application = (OnlineApplication)GetApplication(applicationGuid);
            application.IsLoggedIn = true;
            if (application.ApplicationState == ApplicationState.none)
                application.ApplicationState = ApplicationState.stop;
            if (AfterApplicationLogin != null)
                AfterApplicationLogin(this, new OnlineEventArgs(applicationGuid));
        }

        /// <summary>Logs in to the application on the controller of its device, which connects.</summary>
        public void Login(Guid applicationGuid, Guid deviceGuid)
        {
            var device = (OnlineDevice)GetOnlineDevice(deviceGuid);
            if (device != null)
            {
                device.Connect();
                AddApplicationName(device, applicationGuid);
            }
            Login(applicationGuid);
        }

        public void Logout(Guid applicationGuid)
        {
            ((OnlineApplication)GetApplication(applicationGuid)).IsLoggedIn = false;
            if (AfterApplicationLogout != null)
                AfterApplicationLogout(this, new OnlineEventArgs(applicationGuid));
        }

        /// <summary>Loads code and data with the given ids; the application is stopped afterwards.</summary>
        public void Download(Guid applicationGuid, Guid codeId, Guid dataId)
        {
            var application = RequireLogin(applicationGuid);
            application.CodeId = codeId;
            application.DataId = dataId;
            application.ApplicationState = ApplicationState.stop;
        }

        public void Start(Guid applicationGuid)
        {
            var application = RequireLogin(applicationGuid);
            if (application.CodeId == Guid.Empty)
                throw new OnlineManagerException("No code has been downloaded to the application.");
            application.ApplicationState = ApplicationState.run;
        }

        public void Stop(Guid applicationGuid)
        {
            RequireLogin(applicationGuid).ApplicationState = ApplicationState.stop;
        }

        private OnlineApplication RequireLogin(Guid applicationGuid)
        {
            var application = (OnlineApplication)GetApplication(applicationGuid);
            if (!application.IsLoggedIn)
                throw new OnlineManagerException("The application is not logged in.");
            return application;
        }

        /// <summary>The controller lists the applications it has by their names in the project.</summary>
        private static void AddApplicationName(OnlineDevice device, Guid applicationGuid)
        {
            foreach (Project project in Services.Engine.ProjectManager.OpenProjects)
            {
                var meta = Services.ObjectManager.GetObjectToRead(project.Handle, applicationGuid);
                if (meta != null && !device.Applications.Contains(meta.Name))
                    device.Applications.Add(meta.Name);
            }
        }

        private class Gateway : IGateway
        {
        }

        private class OnlineApplication : IOnlineApplication6
        {
            public OnlineApplication(Guid applicationGuid)
            {
                ApplicationGuid = applicationGuid;
            }

            public Guid ApplicationGuid { get; private set; }
            public bool IsLoggedIn { get; set; }
            public ApplicationState ApplicationState { get; set; }
            public OperatingState OperatingState
            {
                get { return CodeId == Guid.Empty ? OperatingState.none : OperatingState.program_loaded; }
            }
            public Guid CodeId { get; set; }
            public Guid DataId { get; set; }
        }
    }
}
