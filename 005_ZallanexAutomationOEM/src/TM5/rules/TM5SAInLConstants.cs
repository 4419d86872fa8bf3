/*
 * Holds the ids and values for one input module type. There are two configuration outputs, limit
 * ids, two setting ids and four channel type ids, plus string enumeration values with UInt16
 * returned values. The channel type ids reuse 0x8000xxxx numbers that TM5SAInHConstants gives
 * other meanings.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SAInLConstants
    {
        // Main Configuration 
        public const long ConfigOutput00 = 0x03050010;
        public const long ConfigOutput01 = 0x03050012;

        // Input 
        public const long UpperLimitId = 0x03050016;
        /// <summary>
        /// The 0x0305 ids here step by 2: ConfigOutput00 0x10, ConfigOutput01 0x12, LowerLimit
        /// 0x14, UpperLimit 0x16.
        /// </summary>
        public const long LowerLimitId = 0x03050014;
        public const long InputLevelFilterId = 0x8000001A;
        public const long InputLimitationId = 0x8000001B;
        /// <summary>
        /// Channel type ids step by 0x19: 0x33, 0x4C, 0x65, 0x7E. TM5SAInHConstants also uses
        /// 0x80000033 and 0x8000004C, there as Channel00OnOffId and ChannelType00Id.
        /// </summary>
        public const long ChannelType00Id = 0x80000033;
        public const long ChannelType01Id = 0x8000004C;
        public const long ChannelType02Id = 0x80000065;
        public const long ChannelType03Id = 0x8000007E;
        
        public const string ChannelType_10Vto10_V = "0";
        public const string ChannelType_0to20mA = "1";
        /// <summary>
        /// There are three channel type strings, "0" to "2", but only two channel type returned
        /// values below, 0 and 1.
        /// </summary>
        public const string ChannelType_4to20mA = "2";


        public const string InputLevelFilterOff = "0";
        public const string InputLevelFilterlevel2 = "1";
        public const string InputLevelFilterlevel4 = "2";
        public const string InputLevelFilterlevel8 = "3";
        public const string InputLevelFilterlevel16 = "4";
        public const string InputLevelFilterlevel32 = "5";
        public const string InputLevelFilterlevel64 = "6";
        public const string InputLevelFilterlevel128 = "7";

        public const string InputLimitationOff = "0";
        public const string InputLimitation16383 = "1";
        public const string InputLimitation8191 = "2";
        public const string InputLimitation4095 = "3";
        public const string InputLimitation2047 = "4";
        public const string InputLimitation1023 = "5";
        public const string InputLimitation511 = "6";
        public const string InputLimitation255 = "7";

        /// <summary>
        /// For filter level and limitation, the strings "0" to "7" and the returned values 0 to 7
        /// carry the same numbers in the same order. For example, InputLimitation255 is "7" and
        /// InputLimitationReturnedValue7 is 7.
        /// </summary>
        public const UInt16 ChannelTypeReturnedValue00 = 0;
        public const UInt16 ChannelTypeReturnedValue01 = 1;
        public const UInt16 InputLevelFilterReturnedValue0 = 0;
        public const UInt16 InputLevelFilterReturnedValue1 = 1;
        public const UInt16 InputLevelFilterReturnedValue2 = 2;
        public const UInt16 InputLevelFilterReturnedValue3 = 3;
        public const UInt16 InputLevelFilterReturnedValue4 = 4;
        public const UInt16 InputLevelFilterReturnedValue5 = 5;
        public const UInt16 InputLevelFilterReturnedValue6 = 6;
        public const UInt16 InputLevelFilterReturnedValue7 = 7;
        public const UInt16 InputLimitationReturnedValue0 = 0;
        public const UInt16 InputLimitationReturnedValue1 = 1;
        public const UInt16 InputLimitationReturnedValue2 = 2;
        public const UInt16 InputLimitationReturnedValue3 = 3;
        public const UInt16 InputLimitationReturnedValue4 = 4;
        public const UInt16 InputLimitationReturnedValue5 = 5;
        public const UInt16 InputLimitationReturnedValue6 = 6;
        public const UInt16 InputLimitationReturnedValue7 = 7;
    }
}
