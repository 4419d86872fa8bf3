/*
 * Holds connector interface names as string constants, which callers compare against a connector's
 * InterfaceName. Some callers match with StartsWith, as the Ethernet slave model does with
 * COMMON_ETHERNET. So a constant also matches every longer name that begins with it, and several
 * values here are prefixes of others. Because these are const fields, their values are compiled
 * into referencing code. Changing a value needs callers to be rebuilt.
 */
using System;

namespace GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants
{
    public class ConnectorInterfaces
    {
        public const String CANopen                     = "Common.CANopen";
        public const String CANmotion                   = "Common.CANmotion";
        /// <summary>
        /// A prefix match on EmbeddedIO also matches EmbeddedIO_1.
        /// </summary>
        public const String EmbeddedIO                  = "EmbeddedIO";
        public const String Zallanex_Mxxx_Rack         = "Zallanex.Mxxx.Rack";
        public const String Zallanex_Mxxx_IO           = "Zallanex.Mxxx.IO";
        public const String Zallanex_Mxxx_AnalogIO     = "Zallanex.Mxxx.AnalogIO";
        public const String Zallanex_Mxxx_Serial1      = "Zallanex.Mxxx.Serial1";
        public const String Zallanex_Mxxx_Serial2      = "Zallanex.Mxxx.Serial2";
        public const String Zallanex_Modbus_Serial     = "Zallanex.ModbusSerial";
        public const String Zallanex_XBT_Serial1       = "Zallanex.XBT.Serial1";
        public const String Zallanex_XBT_Serial2       = "Zallanex.XBT.Serial2";
        /// <summary>
        /// Common.CANbus is a prefix of the Zallanex_CANbus value on the next line, so a StartsWith
        /// test on it accepts both.
        /// </summary>
        public const String Common_CANbus               = "Common.CANbus";
        public const String Zallanex_CANbus            = "Common.CANbus.Zallanex";
        public const String Zallanex_CANbus_M10        = "Zallanex.CANbus.M10";
        public const String Zallanex_Mxxx_Modbus       = "Zallanex.Mxxx.Modbus";
        public const String Zallanex_Mxxx_ASCII        = "Zallanex.Mxxx.ASCII";
        /// <summary>
        /// Common_Modbus_SerialMaster at the end of the class has this same value, so either name
        /// matches the same connectors.
        /// </summary>
        public const String Common_ModbusSerialMaster   = "Common.ModbusSerialMaster";
        public const String Common_ModbusGenericSerialMaster = "Common.ModbusGenericSerialMaster";
        public const String Common_Serial               = "Common.Serial";

        public const String Common_PNIO                 = "Common.PNIO";
        public const String Common_DP                   = "Common.DP";

        public const String EmbeddedIO_1                = "EmbeddedIO_1";

        /// <summary>
        /// The field names and their string values differ (CI23 versus CI32); comparisons use the
        /// value.
        /// </summary>
        public const String Zallanex_CI23_IO           = "Zallanex.CI32.IO";
        public const String Zallanex_CI23_ETH          = "Zallanex.CI32.Eth";
        public const String COMMON_ETHERNET             = "Common.Ethernet";

        public const String Common_Modbus_TCP_Master    = "Common.ModbusTCPMaster";

        public const String Common_ASi_Master           = "Common.ASiMaster";
        public const String Zallanex_ASibus            = "Zallanex.ASibus";

        public const String ZALLANEX_M258_EXPERT_IO    = "Zallanex.M258.ExpertIO";
        public const String ZALLANEX_M258_TM5          = "Zallanex.M258.TM5";
        public const String ZALLANEX_M258_XBUS         = "Zallanex.Mxxx.XbusEmbedded";

        public const String ZALLANEX_PCI               = "Zallanex.Mxxx.PCI";
        public const String COMMON_PCI                  = "Common.PCI";

        public const String Zallanex_CI32_Local        = "Zallanex.CI32.Local";
        public const String Zallanex_CI32_Local_Card   = "Zallanex.CI32.Local.Card";

        public const String Zallanex_XBT_USB           = "Zallanex.XBT.USB";
        public const String Zallanex_XBT_Ethernet      = "Zallanex.XBT.Ethernet";

        public const String Common_SoftMotion_General   = "Common.SoftMotion.General";

        /// <summary>
        /// The only value containing a space; it must match exactly, including case.
        /// </summary>
        public const string VIRTUAL_INTERFACE           = "Virtual interface";

        /// <summary>
        /// Prefix of Zallanex.Mxxx.Serial1 and Serial2, so a StartsWith test on it covers both
        /// ports.
        /// </summary>
        public const string ZALLANEX_SERIAL            = "Zallanex.Mxxx.Serial";

        /// <summary>
        /// Likewise a prefix of the XBT Serial1 and Serial2 values.
        /// </summary>
        public const string Zallanex_XBT_Serial        = "Zallanex.XBT.Serial";

        public const string Common_Modbus_SerialMaster  = "Common.ModbusSerialMaster";
    }
}
