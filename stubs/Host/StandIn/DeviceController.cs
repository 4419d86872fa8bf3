// Stand-in for the host's API: the run-time state of a device's modules as the controller reports
// it; the state is there while the device's simulated controller is connected.
using System;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class DeviceController : IDeviceController
    {
        public IModuleRuntimeInfo[] GetDeviceInfo(int nProjectHandle, Guid deviceGuid)
        {
            if (!Services.ObjectManager.ExistsObject(nProjectHandle, deviceGuid))
                return new IModuleRuntimeInfo[0];
            var device = Services.OnlineManager.GetOnlineDevice(deviceGuid);
            return new IModuleRuntimeInfo[] { new ModuleRuntimeInfo(device != null && device.IsConnected) };
        }

        private class ModuleRuntimeInfo : IModuleRuntimeInfo
        {
            public ModuleRuntimeInfo(bool statusAvailable)
            {
                StatusAvailable = statusAvailable;
            }

            public bool StatusAvailable { get; private set; }
        }
    }
}
