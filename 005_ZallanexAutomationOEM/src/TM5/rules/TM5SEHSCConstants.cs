/*
 * Holds three 0x8000 setting ids, a cycle time configuration id in the 0x0305 range and five data
 * ids in the 0x0300 range. It also holds off/on strings with UInt16 setting values of equal
 * number.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SEHSCConstants
    {
        // Data Section
        public const long StatusInformationId = 0x8000001A;
        public const long DigitalStatusinformationId = 0x8000001B;
        public const long CycleTimeId = 0x8000001C;
        /// <summary>
        /// CycleTimeCfgId is a 0x0305 id, while CycleTimeId above is a 0x8000 id.
        /// </summary>
        public const long CycleTimeCfgId = 0x03050082;

        public const long ABRpositionId = 0x03000014;

        public const long TargetABRpositionId = 0x0300001C;

        public const long ErrorInfoId = 0x03000024;

        public const long PowerSupplyId = 0x03000037;

        public const long DigitalInputsId = 0x0300002F;

        // Enumeration Values
        public const string EnumOff = "0";
        public const string EnumOn = "1";
        // Setting Values
        public const UInt16 ConfOff = 0;
        public const UInt16 ConfOn = 1;
    }
}
