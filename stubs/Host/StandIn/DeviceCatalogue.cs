// Stand-in for the host's API: the device catalogue control of the host's "add device" dialog; a
// plain list of the repository's devices that may be added at the top level.
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{4BB6CA9B-E6CF-4e9e-A78F-FABEA0310516}")]
    public class DeviceCatalogue : ListBox, IDeviceCatalogue
    {
        public DeviceCatalogue()
        {
            DisplayMember = "Name";
            foreach (Device device in Services.DeviceRepository.GetAllDevices())
                if (device.AllowTopLevel && !device.HideInCatalogue)
                    Items.Add(device.DeviceInfo);
        }
    }
}
