/*
 * Holds the ids and values for one four-channel module type. Each channel has a run of 0x0305xxxx
 * configuration ids, a run of 0x8000xxxx ids, and input ids in the 0x0300xxxx range. A setting is
 * given as a string enumeration value. A separate UInt16 "returned value" goes with it, and the
 * two numbers do not always agree. Each channel's ids follow fixed steps, so a new channel or a
 * changed offset must keep those steps in line.
 */
using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SAInHConstants
    {
        // Each Channel offset is in blocks of 0x00000020
        public const long ConfigOutput00Id = 0x03050101;
        public const long ConfigOutput01Id = 0x03050121;
        public const long ConfigOutput02Id = 0x03050141;
        public const long ConfigOutput03Id = 0x03050161;
        public const long ConfigOutput04Id = 0x03050085;
        public const long ConfigOutput05Id = 0x03050087;

        /********************** CHANNEL 00 *****************************/
        // Row:1.1 
        public const long Channel00OnOffId = 0x80000033;
        // Row:1.2 
        public const long MinValue00Id = 0x0305010A;
        /// <summary>
        /// Within a channel block the offsets are fixed. For channel 00 they are FilterOrder 0x103,
        /// FilterConstant 0x106, MinValue 0x10A, MaxValue 0x10E, Gain 0x114 and Offset 0x11C, all
        /// above 0x03050000. Channel 01 adds 0x20 to each, so MinValue01Id is 0x0305012A.
        /// </summary>
        public const long MaxValue00Id = 0x0305010E;
        public const long Gain00Id = 0x03050114;
        public const long Offset00Id = 0x0305011C;
        /// <summary>
        /// The 0x8000xxxx channel ids step by 0x4B per channel: on/off ids are 0x33, 0x7E, 0xC9 and
        /// 0x114. From each on/off id, ChannelType is +0x19, ErrorCheck +0x1A, MinMaxValueString
        /// +0x1B and Filter +0x20. For example, 0x80000033 + 0x19 gives 0x8000004C.
        /// </summary>
        public const long ChannelType00Id = 0x8000004C;
        // Row:1.3
        public const long ErrorCheck00Id = 0x8000004D;
        // Row:1.5 
        public const long MinMaxValueString00Id = 0x8000004E;
        // Row:1.6
        public const long Filter00Id = 0x80000053;
        public const long FilterOrder00Id = 0x03050103;
        public const long FilterConstant00Id = 0x03050106;

        /********************** CHANNEL 01 *****************************/
        // Row:2.1   
        public const long Channel01OnOffId = 0x8000007E;
        // Row:2.2
        public const long MinValue01Id = 0x0305012A;
        public const long MaxValue01Id = 0x0305012E;
        public const long Gain01Id = 0x03050134;
        public const long Offset01Id = 0x0305013C;
        public const long ChannelType01Id = 0x80000097;
        // Row:2.3
        public const long ErrorCheck01Id = 0x80000098;
        // Row:2.5
        public const long MinMaxValueString01Id = 0x80000099;
        // Row:2.6
        public const long Filter01Id = 0x8000009E;
        public const long FilterOrder01Id = 0x03050123;
        public const long FilterConstant01Id = 0x03050126;

        /********************** CHANNEL 02 *****************************/
        // Row:3.1   
        public const long Channel02OnOffId = 0x800000C9;
        // Row:3.2
        public const long MinValue02Id = 0x0305014A;
        public const long MaxValue02Id = 0x0305014E;
        public const long Gain02Id = 0x03050154;
        public const long Offset02Id = 0x0305015C;
        public const long ChannelType02Id = 0x800000E2;
        // Row:3.3
        public const long ErrorCheck02Id = 0x800000E3;
        // Row:3.5
        public const long MinMaxValueString02Id = 0x800000E4;
        // Row:3.6
        public const long Filter02Id = 0x800000E9;
        public const long FilterOrder02Id = 0x03050143;
        public const long FilterConstant02Id = 0x03050146;

        /********************** CHANNEL 03 *****************************/
        // Row:4.1   
        public const long Channel03OnOffId = 0x80000114;
        // Row:4.2
        public const long MinValue03Id = 0x0305016A;
        public const long MaxValue03Id = 0x0305016E;
        public const long Gain03Id = 0x03050174;
        public const long Offset03Id = 0x0305017C;
        public const long ChannelType03Id = 0x8000012D;
        // Row:4.3
        public const long ErrorCheck03Id = 0x8000012E;
        // Row:4.5
        public const long MinMaxValueString03Id = 0x8000012F;
        // Row:4.6
        public const long Filter03Id = 0x80000134;
        public const long FilterOrder03Id = 0x03050163;
        public const long FilterConstant03Id = 0x03050166;
        /// <summary>
        /// This is a single id with no channel number, unlike the ids grouped above.
        /// </summary>
        public const long SampleTimeId = 0x03050186;
        /// <summary>
        /// Other classes here reuse 0x8000001A and 0x8000001B with other names, such as
        /// TM5SAInLConstants.InputLevelFilterId. An id therefore only has meaning together with the
        /// class it comes from.
        /// </summary>
        public const long StatusInformationId = 0x8000001A;
        public const long ExtStatusInformationId = 0x8000001B;
        public const long ConfigurationMode = 0x02000004;
        /// <summary>
        /// AnalogInput ids step by 4 per channel (0x03000000, 0x04, 0x08, 0x0C). MinInput ids step
        /// by 0x20 (0x03000212, 0x232, 0x252, 0x272). Each MaxInput sits 4 above its MinInput.
        /// </summary>
        public const long AnalogInput00Id = 0x03000000;
        public const long MinInput00Id = 0x03000212;
        public const long MaxInput00Id = 0x03000216;
        public const long AnalogInput01Id = 0x03000004;
        public const long MinInput01Id = 0x03000232;
        public const long MaxInput01Id = 0x03000236;
        public const long AnalogInput02Id = 0x03000008;
        public const long MinInput02Id = 0x03000252;
        public const long MaxInput02Id = 0x03000256;
        public const long AnalogInput03Id = 0x0300000C;
        public const long MinInput03Id = 0x03000272;
        public const long MaxInput03Id = 0x03000276;
        public const long Status00Id = 0x03000281;
        public const long Status01Id = 0x03000831;
        public const long Status02Id = 0x03000833;
        public const long Status03Id = 0x03010081;
        public const long Status04Id = 0x03000081;


        /// <summary>
        /// In every on/off pair below, off is "0" and on is "1".
        /// </summary>
        public const string StatusInformationOff = "0";
        public const string StatusInformationOn = "1";

        public const string ExtStatusInformationOff = "0";
        public const string ExtStatusInformationOn = "1";

        public const string ChannelEnableOff = "0";
        public const string ChannelEnableOn = "1";

        public const string ChannelFilterOff = "0";
        public const string ChannelFilterOn = "1";

        public const string ErrorCheckOff = "0";
        public const string ErrorCheckOn = "1";

        public const string ChannelType_10Vto10_V = "0";
        public const string ChannelType_0to20mA = "1";

        /// <summary>
        /// MinMaxCheck has four strings, "0" to "3", but only two returned values follow,
        /// MinMaxCheckReturnedValue00 = 0 and 01 = 1.
        /// </summary>
        public const string MinMaxCheckOff = "0";
        public const string MinMaxCheckPositive = "1";
        public const string MinMaxCheckNegative = "2";
        public const string MinMaxCheckBoth = "3";
        

        // return values
        public const UInt16 ChannelTypeReturnedValue00 = 0;
        /// <summary>
        /// ChannelTypeReturnedValue01 is 3, while the channel type strings are "0" and "1". A
        /// returned value therefore cannot be taken as its string parsed to a number. The other
        /// 00/01 pairs here are 0 and 1.
        /// </summary>
        public const UInt16 ChannelTypeReturnedValue01 = 3;
        public const UInt16 ErrorCheckReturnedValue00 = 0;
        public const UInt16 ErrorCheckReturnedValue01 = 1;
        public const UInt16 ChannelEnabledReturnedValue00 = 0;
        public const UInt16 ChannelEnabledReturnedValue01 = 1;
        public const UInt16 FilterReturnedValue00 = 0;
        public const UInt16 FilterReturnedValue01 = 1;
        public const UInt16 MinMaxCheckReturnedValue00 = 0;
        public const UInt16 MinMaxCheckReturnedValue01 = 1;

        /// <summary>
        /// This is a string like the enumeration values, not a number like the min and max ids
        /// above.
        /// </summary>
        public const string MinValue_0to20mA = "0";
    }
}
