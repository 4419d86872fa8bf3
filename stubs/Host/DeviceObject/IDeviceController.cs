// Stand-in for the host's API: reads the run-time state of a device's modules from the controller.
using System;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IModuleRuntimeInfo
    {
        bool StatusAvailable { get; }
        /// <summary>The module's status bits (driver found, present, configured, running, errors).</summary>
        uint Status { get; }
    }

    public interface IDeviceController
    {
        IModuleRuntimeInfo[] GetDeviceInfo(int nProjectHandle, Guid deviceGuid);
    }
}
