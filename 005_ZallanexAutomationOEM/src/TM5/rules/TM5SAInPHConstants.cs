/*
 * Holds the ids and values for one temperature input module type. It has four sensor type ids and
 * four temperature input ids, each with a fixed step. Each enumeration string has a UInt16 config
 * value of the same name. For sensor type these differ in number, while for input filter they are
 * equal.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SAInPHConstants
    {

        // Row:1.1 
        public const long IoCycleCounterId = 0x8000001A;
        // Row:2.1 
        public const long InputFilterId = 0x8000001B;
        // Row:4.6 
        public const long SensorType00Id = 0x80000033;
        /// <summary>
        /// Sensor type ids step by 0x19: 0x33, 0x4C, 0x65, 0x7E.
        /// </summary>
        public const long SensorType01Id = 0x8000004C;
        public const long SensorType02Id = 0x80000065;
        public const long SensorType03Id = 0x8000007E;
        // Row:4.12 // Temperature Ch 00 Value -> Input
        public const long Temperature00Id = 0x03000000;
        /// <summary>
        /// Temperature ids step by 2: 0x03000000, 02, 04, 06.
        /// </summary>
        public const long Temperature01Id = 0x03000002;
        public const long Temperature02Id = 0x03000004;
        public const long Temperature03Id = 0x03000006;
        // Row: 4.13  Mapping Cycle Counter -> Cycle Counter    
        public const long MappingIOCycleCounterId = 0x0300001C;
        // Enumeration Values
        public const string EnumIOCycleCounterOff = "0";
        // Config Parameter
        public const long ConfigOutput00Id = 0x03050010;
        public const long ConfigOutput01Id = 0x03050012;
        // Enumeration Values
        public const string EnumSensorTypePT100 = "0";
        public const string EnumSensorTypePT1000 = "1";
        public const string EnumSensorType4500 = "2";
        public const string EnumSensorType2250 = "3";
        public const string EnumSensorTypeOff = "4";
        // Config Values
        public const UInt16 ConfSensorTypePT100 = 2;
        public const UInt16 ConfSensorTypePT1000 = 3;
        public const UInt16 ConfSensorType4500 = 5;
        public const UInt16 ConfSensorType2250 = 6;
        public const UInt16 ConfSensorTypeOff = 7;
        // Enumeration Values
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
    }
}
