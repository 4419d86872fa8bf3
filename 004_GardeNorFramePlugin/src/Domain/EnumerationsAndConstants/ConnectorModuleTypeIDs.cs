/*
 * Connector module type numbers with explicit values. Because the values jump from 3 to 41001,
 * casting an unlisted int such as 4 still compiles but gives a value with no member name.
 */
namespace GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants
{
    public enum ConnectorModuleTypeIDs
    {
        CANopen = 0,
        EmbeddedIO = 1,
        Zallanex_Mxxx_Rack = 2,
        Zallanex_Mxxx_IO = 3,

        Zallanex_Mxxx_Serial1 = 41001,
        Zallanex_Mxxx_Serial2 = 41002,
        Common_CANbus = 41003,
        Zallanex_Mxxx_Modbus = 41004,
        Zallanex_Mxxx_ASCII = 41021,
        Common_ModbusSerialMaster = 41022,
        Common_ModbusGenericSerialMaster = 41023,
        Common_PCI = 41024,
        Common_Serial = 41025,
        Common_PNIO = 41026,
        Common_DP = 41027,
        EmbeddedIO_1 = 41028
    }
}
