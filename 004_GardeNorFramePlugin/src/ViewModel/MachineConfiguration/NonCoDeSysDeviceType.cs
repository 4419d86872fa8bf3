using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// The kinds of devices outside the IDE; each value is the device type its meta device
    /// reports, which the machine layout stores and gives back when it rebuilds the device.
    /// </summary>
    public enum NonCoDeSysDeviceType
    {
        EthernetBusManager = DeviceTypes.NonCoDeSys_EthernetBus_Device,
        GenericNonCoDeSysExternal = DeviceTypes.NonCoDeSys_GenericExternal_Device,
        ASInterfaceVirtualManager = DeviceTypes.NonCoDeSys_VirtualASInterfaceBus_Device,
        ProfibusManager = DeviceTypes.NonCoDeSys_Profibus_Bus_Device,
    }
}
