/*
 * Holds the same ids and values as TM5SBEConstants, without SupplyCurrentId. Each string and its
 * UInt16 setting carry equal numbers.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SPSConstants
    {
        // Row:1.1 
        public const long ModuleStatusInformationId = 0x8000001A;
        public const long CurrentVoltageInformationId = 0x8000001B;
        // Data Access
        public const long StatusInputsId = 0x03020001;
        /// <summary>
        /// SupplyVoltageId stays at 0x03020003, leaving 0x03020002 without a name in this class.
        /// </summary>
        public const long SupplyVoltageId = 0x03020003;
        // Enumeration Values
        public const string EnumOff = "0";
        public const string EnumOn = "1";
        // Setting Values
        public const UInt16 ConfOff = 0;
        public const UInt16 ConfOn = 1;
    }
}
