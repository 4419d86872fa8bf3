// Stand-in for the host's API: a family of devices in the catalogue.
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class DeviceFamily : IDeviceFamily
    {
        public DeviceFamily(string name, string parentFamily)
        {
            Name = name;
            ParentFamily = parentFamily;
        }

        public string Name { get; private set; }

        public string ParentFamily { get; private set; }
    }
}
