// Stand-in for the host's API: descriptive information of a device.
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class DeviceInfo : IDeviceInfo2
    {
        public string Name { get; set; }

        public string Vendor { get; set; }

        public string Description { get; set; }

        public string OrderNumber { get; set; }

        public string[] Families { get; set; } = new string[0];

        public System.Drawing.Image Image { get; set; }

        public string DefaultInstanceName { get; set; }
    }
}
