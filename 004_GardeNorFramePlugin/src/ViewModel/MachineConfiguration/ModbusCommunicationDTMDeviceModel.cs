using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Modbus communication DTM: a device whose parameters are kept by its DTM.
    /// </summary>
    public class ModbusCommunicationDTMDeviceModel : DeviceModel
    {
        public ModbusCommunicationDTMDeviceModel(IDevice device)
            : base(device)
        {
        }
    }
}
