/*
 * Device type numbers with explicit values, grouped by topic rather than sorted, and including
 * negative members for devices outside the platform.
 */
namespace GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants
{
    public enum DeviceTypes
    {
        CANbus = 15,
        CANopen_Manager = 16,
        CANopen_Remote_Device = 18,
        Profinet_IOMasternetX = 80,
        Modbus_Master = 90,
        Modbus_Slave = 91,
        COMPortForModbus = 92,

        /// <summary>
        /// Members are not in numeric order here (4102 sits between 4096 and 4097), so code must
        /// not assume that declaration order matches value order.
        /// </summary>
        PLC = 4096,
        SoftMotionPLC = 4102,
        SpecialRuntimeComponent = 4097,
        SafetyController = 4098,
        Drive = 4099,
        ParamterizableDevice = 5000,

        HMI = 4101,

        ASCII_Manager = 41100,
        Modbus_Manager = 41101,
        To_X_Manager = 51000,

        Profibus_Slave_Device = 34,

        Modbus_Master_Ethernet = 88,
        Modbus_TCP_Slave_For_Master = 89,

        Modbus_TCP_Slave = 115,

        //Virtual devices
        GardeNor_Network_Manager = 41102,

        //Asi devices
        ASi_SlaveDevice = 131,
        ASi_MasterDevice = 130,

        // EtherNetIP
        Ethernet_IP_Slave = 120,

        Modbus_Communication__DTM = 4055,
        Device_DTM = 4057,

        /// <summary>
        /// NonCoDeSys_Device is 0, so default(DeviceTypes) and any uninitialised DeviceTypes field
        /// read as this member. The members below it are negative so they stay apart from every
        /// positive value above.
        /// </summary>
        NonCoDeSys_Device = 0x00,
        NonCoDeSys_EthernetBus_Device = -0x01,
        Ethernet_BusDevice_Wrapper_Device = -0x02,
        NonCoDeSys_GenericExternal_Device = -0x03,
        NonCoDeSys_VirtualASInterfaceBus_Device = -0x04,
        NonCoDeSys_Profibus_Bus_Device = -0x05
    }
}
