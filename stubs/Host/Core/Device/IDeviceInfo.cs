// Stand-in for the host's API: descriptive information of a device from its description.
namespace _3S.CoDeSys.Core.Device
{
    public interface IDeviceInfo
    {
        string Name { get; }

        string Vendor { get; }

        string Description { get; }

        string OrderNumber { get; }

        string[] Families { get; }
    }
}
