/*
 * Numbers that address device parameters, plus a separate ParameterValues enum listing the
 * Ethernet IP configuration modes.
 */
namespace GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants
{
    public enum ParameterIDs
    {
        Node_ID = 1,
        // CANopen Manager, Remote Dev.
        Profibus_Station_Address = 0x00000064,
        Profibus_Baud_Rate = 0x00000065,
        CANOpen_Node_ID = 0x00000120,
        Modbus_Configuration = 0x00002724,
        Modbus_TCP_SlaveAtModbusTCPMaster_UnitID = 9100,
        //EtherNetIP module
        Ethernet_IP_Address = 0,
        /// <summary>
        /// Ethernet_Subnet_Mask equals Node_ID (1), and Ethernet_Gateway_Address equals
        /// Modbus_TCP_Slave_Standalone_Master_IP_Address (2). Such pairs compare equal, cannot both
        /// be case labels in one switch, and may print under either name.
        /// </summary>
        Ethernet_Subnet_Mask = 1,
        Ethernet_Gateway_Address = 2,
        Ethernet_IP_Configuration_Mode = 4,
        Modbus_TCP_Slave_At_Master_Slave_IP_Address = 9102,
        Modbus_TCP_Slave_Standalone_Master_IP_Address = 2,

        // ASI 
        ASi_SlaveDevice_Address = 256,
        Modbus_TCP_Slave_UnitId = 7
    }

    public enum ParameterValues
    {
        Ethernet_IP_Configuration_Mode_FIXED = 0,
        Ethernet_IP_Configuration_Mode_BOOTP = 1,
        Ethernet_IP_Configuration_Mode_DHCP = 2,
    }
}
