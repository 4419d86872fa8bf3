/*
 * Holds two 0x8000 setting ids, two 0x0302 data ids at 0x03020001 and 0x03020002, and off strings
 * that are both "0".
 */
namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SDO8TAConstants
    {
        // Row:1.1 
        public const long OutputStatusInformationParameterId = 0x8000001A;

        // Row:1.2 
        public const long PowerSupplyParameterId = 0x8000001B;

        // Row:2.2 
        public const long StatusDigitalOutputsId = 0x03020001;

        // Row:5.1 
        public const long PowerSupplyInputId = 0x03020002;

        // Enumeration Values
        public const string OutputStatusInformationOff = "0";
        public const string PowerSupplyOff = "0";
    }
}
