/*
 * Holds fixed parameter ids for the numbered SL groups of this compact I/O module, so rule and
 * view code can refer to parameters by name instead of by raw number. Each nested class gathers
 * the ids for one group. The SL0 and SL1 filter ids have the same values as those in the
 * TM5C24D12R constants.
 */
namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5C12D6T6L
{
    static class Constants
    {
        /// <summary>
        /// A zero written in IEC 61131-3 base-16 literal form. It is kept as a string to match the
        /// text form of parameter values.
        /// </summary>
        public const string Off = "16#00";

        #region SL0

        public class SL0 
        {
            public const long FilterId = 50659346;
        }
        #endregion

        #region SL1

        public class SL1
        {
            public const long FilterId = 50659378;
        }
        #endregion

        #region SL2

        public class SL2
        {
            public const long StatusInfoId = 2147483724;
            public const long DynamicParameterId = 50331742;
        }
        #endregion

        #region SL3

        public class SL3
        {
            public const long InputFilterId = 2147483749;
            public const long InputLimitationId = 2147483750;
            public const long UpperLimitId = 50659446;
            public const long LowerLimitId = 50659444;
            public const long Channel00Id = 2147483753;
            public const long Channel01Id = 2147483754;
            public const long Channel02Id = 2147483755;
            public const long Channel03Id = 2147483756;
            public const long ConfigOutput00Id = 50659440;
            public const long ConfigOutput01Id = 50659442;
        }
        #endregion

        #region SL4

        public class SL4
        {
            public const long Channel00Id = 2147483774;
            public const long Channel01Id = 2147483775;
            public const long ConfigOutputId = 50659474;
        }
        #endregion

    }
}
