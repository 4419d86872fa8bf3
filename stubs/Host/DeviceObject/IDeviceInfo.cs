// Stand-in for the host's API: descriptive information of a device from its description.
using System.Drawing;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IDeviceInfo
    {
        string Name { get; }

        string Vendor { get; }

        string Description { get; }

        string OrderNumber { get; }

        string[] Families { get; }

        Image Image { get; }
    }

    public interface IDeviceInfo2 : IDeviceInfo
    {
        /// <summary>The name a new device of this kind gets; null for none.</summary>
        string DefaultInstanceName { get; }
    }
}
