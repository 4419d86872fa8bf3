/*
 * Holds two 0x8000 setting ids and three 0x0302 data ids, 0x03020001 to 0x03020003. It also holds
 * off/on strings with UInt16 setting values.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SBEConstants
    {

        // Input 
        public const long ModuleStatusInformationId = 0x8000001A;
        public const long CurrentVoltageInformationId = 0x8000001B;
        // Data Access
        public const long StatusInputsId = 0x03020001;
        public const long SupplyCurrentId = 0x03020002;
        public const long SupplyVoltageId = 0x03020003;

        // Enumeration Values
        public const string EnumOff = "0";
        public const string EnumOn = "1";
        // Setting Values
        public const UInt16 ConfOff = 0;
        public const UInt16 ConfOn = 1;
    }
}
