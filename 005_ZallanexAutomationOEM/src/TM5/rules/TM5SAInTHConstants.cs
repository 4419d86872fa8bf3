/*
 * Holds the ids and values for a six-channel temperature input module type. It has one setting id
 * for each of six channel enables, three configuration outputs and six temperature inputs. The
 * string enumeration values sit alongside UInt16 config values of the same name. Some pairs share
 * a number, while channel config does not.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SAInTHConstants
    {

        // Row:1.1 
        public const long IoCycleCounterId = 0x8000001A;
        // Row:2.1 
        public const long InputFilterId = 0x8000001B;
        // Row:3.1 
        public const long SensorTypeId = 0x8000001C;
        // Row:5.1 
        public const long EnableChannel00Id = 0x8000001D;
        // Row:5.2 
        public const long EnableChannel01Id = 0x8000001E;
        // Row:5.3 
        public const long EnableChannel02Id = 0x8000001F;
        // Row:5.4 
        public const long EnableChannel03Id = 0x80000020;
        // Row:5.5 
        public const long EnableChannel04Id = 0x80000021;
        // Row:5.6 
        public const long EnableChannel05Id = 0x80000022;
        // Row:6.1 
        public const long InputEnvironmentId = 0x80000023;
        // Row:6.13 
        public const long FunctionModelId = 0x0200005A;
        // Config Parameter
        public const long ConfigOutput00Id = 0x03050018;
        public const long ConfigOutput01Id = 0x0305001A;
        public const long ConfigOutput02Id = 0x0305001B;

        // Temperature Ch 00 Value -> Input
        public const long Temperature00Id = 0x03000000;
        /// <summary>
        /// Six temperature ids step by 2 from 0x03000000 to 0x0300000A. Temperature00Id to 03 and
        /// MappingIOCycleCounterId 0x0300001C have the same values as in TM5SAInPHConstants.
        /// </summary>
        public const long Temperature01Id = 0x03000002;
        public const long Temperature02Id = 0x03000004;
        public const long Temperature03Id = 0x03000006;
        public const long Temperature04Id = 0x03000008;
        public const long Temperature05Id = 0x0300000A;
        // Row:4.13  Mapping Cycle Counter -> Cycle Counter    
        public const long MappingIOCycleCounterId = 0x0300001C;
        // Row:4.48
        public const long ExternalCompensationTemperatureId = 0x0301000C;


        // Enumeration Values
        public const string EnumFunctionModelDefault = "0";
        /// <summary>
        /// EnumFunctionModelDefault, EnumIOCycleCounterOff and EnumInputFilter66ms are all "0", so
        /// the string alone does not show which setting it belongs to.
        /// </summary>
        public const string EnumIOCycleCounterOff = "0";
        public const string EnumInputFilter66ms = "0";
        public const string EnumInputFilter40ms = "1";
        public const string EnumInputFilter33ms = "2";
        public const string EnumInputFilter20ms = "3";
        public const string EnumInputFilter16ms = "4";
        public const string EnumInputFilter10ms = "5";
        public const string EnumInputFilter02ms = "6";
        public const string EnumInputFilter01ms = "7";
        // Config Values
        public const UInt16 ConfInputFilter66ms = 0;
        public const UInt16 ConfInputFilter40ms = 1;
        public const UInt16 ConfInputFilter33ms = 2;
        public const UInt16 ConfInputFilter20ms = 3;
        public const UInt16 ConfInputFilter16ms = 4;
        public const UInt16 ConfInputFilter10ms = 5;
        public const UInt16 ConfInputFilter02ms = 6;
        public const UInt16 ConfInputFilter01ms = 7;

        public const string EnumChannelConfigJ = "0";
        public const string EnumChannelConfigK = "1";
        public const string EnumChannelConfigN = "2";
        public const string EnumChannelConfigS = "3";
        public const string EnumChannelConfig32k = "4";
        public const string EnumChannelConfig64k = "5";
        // Config Values
        public const UInt16 ConfChannelConfigJ = 1;
        public const UInt16 ConfChannelConfigK = 2;
        public const UInt16 ConfChannelConfigN = 3;
        public const UInt16 ConfChannelConfigS = 4;
        public const UInt16 ConfChannelConfig32k = 6;
        public const UInt16 ConfChannelConfig64k = 7;

        public const string EnumOff = "0";
        public const string EnumOn = "1";
        // Config Values
        public const UInt16 ConfOff = 0;
        public const UInt16 ConfOn = 1;
    }
}
