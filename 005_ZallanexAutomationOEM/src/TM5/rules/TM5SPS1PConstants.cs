/*
 * Holds one status setting id, one status input id, and off/on strings "0" and "1".
 */
namespace Zallanex.Automation.OEM.TM5.rules
{
    public static class TM5SPS1PConstants
    {
        public const long StatusInformationId = 0x80000000;
        public const long StatusInputId = 0x03020000;

        public const string EnumOff = "0";
        public const string EnumOn = "1";
    }
}
