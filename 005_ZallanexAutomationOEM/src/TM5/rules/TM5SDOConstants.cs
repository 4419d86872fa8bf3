namespace Zallanex.Automation.OEM.TM5.rules
{
    /// <summary>
    /// Output status "0" means off.
    /// </summary>
    public static class TM5SDOConstants
    {
        // Row:1.1 (mandatory for Profile Mapping)
        public const long StatusInfoId = 0x8000001A;

        // Row:2.1 
        public const long StatusDigitalOutputsId = 0x03020001;

        // Enumeration Values
        public const string OutputStatusesOff = "0";
    }
}
