/*
 * Holds the ids and values for a two-counter module type. Each counter has a mode id and a
 * frequency id, and the two counters' ids are 0x19 apart (0x33 to 0x4C, 0x34 to 0x4D). There are
 * also four status ids, an input filter id and two configuration outputs. Frequency strings map to
 * UInt16 config values in a shuffled order.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SDI2DFConstants
    {
        // Row:2.1 
        public const long Counter00ModeId = 0x80000033;

        // Row:2.2 
        public const long Counter00FrequencyId = 0x80000034;

        // Row:3.1 
        public const long Counter01ModeId = 0x8000004C;

        // Row:3.2 
        public const long Counter01FrequencyId = 0x8000004D;

        // Row:4.25 
        public const long Status02Id = 0x0300001A;

        // Row:4.81 
        public const long Status03Id = 0x0301001C;

        // Row:5.6 
        public const long Status00Id = 0x03010014;

        // Row:5.8 
        public const long Status01Id = 0x03010016;

        // Row:6.6 
        public const long InputFilterId = 0x03050012;
        // Row:7.1 mandatory for Profile Mapping
        public const long ConfigOutput00Id = 0x03050014;
        public const long ConfigOutput01Id = 0x03050016;

        // Enumeration Values

        public const string EnumFunctionModelDefault = "0";
        /// <summary>
        /// Counter mode has the strings "0" and "1", but no UInt16 config values appear for them in
        /// this class.
        /// </summary>
        public const string EnumCounterEventValue = "0";
        public const string EnumCounterGateValue = "1";

        public const string EnumCounterFreq48_MHz = "0";
        public const string EnumCounterFreq24_MHz = "1";
        public const string EnumCounterFreq12_MHz = "2";
        public const string EnumCounterFreq6_MHz = "3";
        public const string EnumCounterFreq3_MHz = "4";
        public const string EnumCounterFreq1_5_MHz = "5";
        public const string EnumCounterFreq750_kHz = "6";
        public const string EnumCounterFreq375_kHz = "7";
        public const string EnumCounterFreq187_5_kHz = "8";
        // Config Values
        public const UInt16 ConfCounterFreq48_MHz = 0;
        public const UInt16 ConfCounterFreq24_MHz = 3;
        public const UInt16 ConfCounterFreq12_MHz = 4;
        public const UInt16 ConfCounterFreq6_MHz = 5;
        public const UInt16 ConfCounterFreq3_MHz = 1;
        public const UInt16 ConfCounterFreq1_5_MHz = 6;
        public const UInt16 ConfCounterFreq750_kHz = 7;
        public const UInt16 ConfCounterFreq375_kHz = 8;
        public const UInt16 ConfCounterFreq187_5_kHz = 2;
    }
}
