// Stand-in for the host's API: the run-time state of a device's modules as the controller reports
// it. The state is there while the simulated controller of the device, or of the device it is
// plugged under, is connected; its status bits tell that the driver is found and the module
// present, configured once an application of that controller is downloaded, and running while one
// runs.
using System;
using System.Linq;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class DeviceController : IDeviceController
    {
        private const uint DriverFound = 16, ModulePresent = 32, ModuleConfigured = 64, ModuleRunning = 128;

        public IModuleRuntimeInfo[] GetDeviceInfo(int nProjectHandle, Guid deviceGuid)
        {
            if (!Services.ObjectManager.ExistsObject(nProjectHandle, deviceGuid))
                return new IModuleRuntimeInfo[0];
            Guid controller = deviceGuid;
            while (controller != Guid.Empty && !Services.OnlineManager.GetOnlineDevice(controller).IsConnected)
                controller = Services.ObjectManager.GetObjectToRead(nProjectHandle, controller).ParentObjectGuid;
            if (controller == Guid.Empty)
                return new IModuleRuntimeInfo[] { new ModuleRuntimeInfo(false, 0) };

            uint status = DriverFound | ModulePresent;
            var applications = Services.ObjectManager.GetAllObjects(nProjectHandle)
                .Where(g => { var app = Services.ObjectManager.GetObjectToRead(nProjectHandle, g).Object as IApplicationObject; return app != null && app.DeviceGuid == controller; })
                .Select(g => Services.OnlineManager.GetApplication(g)).ToList();
            if (applications.Any(a => a.OperatingState == OperatingState.program_loaded))
                status |= ModuleConfigured;
            if (applications.Any(a => a.ApplicationState == ApplicationState.run))
                status |= ModuleRunning;
            return new IModuleRuntimeInfo[] { new ModuleRuntimeInfo(true, status) };
        }

        private class ModuleRuntimeInfo : IModuleRuntimeInfo
        {
            public ModuleRuntimeInfo(bool statusAvailable, uint status)
            {
                StatusAvailable = statusAvailable;
                Status = status;
            }

            public bool StatusAvailable { get; private set; }
            public uint Status { get; private set; }
        }
    }
}
