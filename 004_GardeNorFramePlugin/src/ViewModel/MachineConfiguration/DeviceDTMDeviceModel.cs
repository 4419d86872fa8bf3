/*
 * Adds nothing to DeviceModel: the constructor only hands the device to the base class.
 */
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class DeviceDTMDeviceModel : DeviceModel
    {
        public DeviceDTMDeviceModel(IDevice device)
            : base(device) { }     
    }
}
