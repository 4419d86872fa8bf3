/*
 * Holds an input filter id, a status setting id, a status data id 0x03020002, and the off string
 * "0" used with it.
 */
namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SDM12DTConstants
    {
        // Row:1.1 mandatory for Profile Mapping
        public const long InputFilterId = 0x03050012;
        public const long StatusInfoId = 0x8000001A;
        public const long StatusDigitalOutputsId = 0x03020002;
        // Enumeration Values
        public const string StatusDigitalOutputsOff = "0";
    }
}
