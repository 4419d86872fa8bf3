// Stand-in for the host's API: the device manager; raises events when the host plugs a device.
using System;
using _3S.CoDeSys.Core.Device;

namespace _3S.CoDeSys.DeviceObject
{
    public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

    public delegate void DeviceCancelEventHandler(object sender, DeviceCancelEventArgs e);

    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(int projectHandle, Guid objectGuid, IDeviceIdentification deviceIdentification)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
            DeviceIdentification = deviceIdentification;
        }

        public int ProjectHandle { get; private set; }

        public Guid ObjectGuid { get; private set; }

        public IDeviceIdentification DeviceIdentification { get; private set; }
    }

    public class DeviceCancelEventArgs : DeviceEventArgs
    {
        public DeviceCancelEventArgs(int projectHandle, Guid objectGuid, IDeviceIdentification deviceIdentification)
            : base(projectHandle, objectGuid, deviceIdentification)
        {
        }

        /// <summary>Set by Cancel: the reason the action is refused.</summary>
        public Exception CancelException { get; private set; }

        public void Cancel(Exception reason)
        {
            CancelException = reason;
        }
    }

    public interface IDeviceManager
    {
        /// <summary>Raised before a device is plugged; the device already stands under its parent.</summary>
        event DeviceCancelEventHandler DevicePlugging;

        event DeviceEventHandler DevicePlugged;
    }
}
