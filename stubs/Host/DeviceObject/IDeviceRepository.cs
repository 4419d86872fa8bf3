// Stand-in for the host's API: the installed device descriptions.
using _3S.CoDeSys.Core.Device;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IDeviceRepository
    {
        /// <summary>The description of this identification (the newest version when Version is null), or null.</summary>
        IDeviceDescription GetDevice(IDeviceIdentification identification);
    }

    public interface IDeviceDescription
    {
        IDeviceIdentification DeviceIdentification { get; }

        IDeviceInfo DeviceInfo { get; }

        IConnectorCollection Connectors { get; }
    }
}
