/*
 * Holds the off value and the parameter ids used by this module's rules.
 */
namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5CAI8O8x
{
    // Class which contains all the constants useful for the module
    internal static class Constants
    {
        /// <summary>
        /// Parameter values are stored as text, so Off is the string "0" and is compared with a
        /// parameter's Value rather than with a number.
        /// </summary>
        public const string Off = "0";

        // ConfigurationId
        public const long Pos0Channel00ConfId = 2147483674;
        public const long Pos0Channel01ConfId = 2147483675;
        public const long Pos0Channel02ConfId = 2147483676;
        public const long Pos0Channel03ConfId = 2147483677;
        public const long Pos1Channel00ConfId = 2147483699;
        public const long Pos1Channel01ConfId = 2147483700;
        public const long Pos1Channel02ConfId = 2147483701;
        public const long Pos1Channel03ConfId = 2147483702;
        public const long SlotStatusId = 50333698;
        public const long Pos0ConfigOutputId = 50659346;
        public const long Pos1ConfigOutputId = 50659378;
    }
}
