/*
 * Holds one edge counter setting id, 0x8000001A, and one counter data id, 0x03020002. It also
 * holds off/on strings "0"/"1" with UInt16 settings 0/1 of the same number.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SPDGnDnFConstants
    {
        // Row:1.1
        public const long EdgeCounterId = 0x8000001A;

        // Row:1.2
        public const long Counter00Id = 0x03020002;

        // Enumeration Values
        public const string EnumActivateEdgeCountOff = "0";
        public const string EnumActivateEdgeCountOn = "1";
        // Setting Values
        public const UInt16 ConfActivateEdgeCountOff = 0;
        public const UInt16 ConfActivateEdgeCountOn = 1;
    }
}
