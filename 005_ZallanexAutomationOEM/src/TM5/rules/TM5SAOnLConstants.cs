/*
 * Holds the same channel type ids, strings and setting values as TM5SAOnHConstants.
 * ConfigOutput00Id is the only difference, at 0x03050012 instead of 0x03050000.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SAOnLConstants
    {

        // Row:1.1 
        public const long Channel00TypeId = 0x8000001A;
        // Row:2.1 
        public const long Channel01TypeId = 0x80000033;
        // Row:3.1 
        public const long Channel02TypeId = 0x8000004C;
        // Row:3.2 
        public const long Channel03TypeId = 0x80000065;
        // Config Parameter
        public const long ConfigOutput00Id = 0x03050012;

        // Enumeration Values
        public const string EnumChannelType10V = "0";
        public const string EnumChannelType20mA = "1";
        // Setting Values
        public const UInt16 ConfChannelType10V = 0;
        public const UInt16 ConfChannelType20mA = 1;
    }
}
