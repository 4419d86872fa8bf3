using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Modbus serial master: a serial line bus that is always the master of its line.
    /// </summary>
    public class ModbusMasterDeviceModel : ModbusManagerDeviceModel
    {
        public ModbusMasterDeviceModel(IDevice device, IConnectionPort connectionPort)
            : base(device, connectionPort)
        {
        }

        public override bool IsMaster
        {
            get { return true; }
        }

        public override DeviceTypes BusType
        {
            get { return DeviceTypes.Modbus_Master; }
        }
    }
}
