namespace Zallanex.Automation.OEM.TM5.rules
{
    /// <summary>
    /// This shares its input filter ID value with TM5SDI2DF and TM5SDM12DT.
    /// </summary>
    public static class TM5SDInxConstants
    {

        // Row:1.1 (mandatory for Profile Mapping)
        public const long InputFilterId = 0x03050012;
    }
}
