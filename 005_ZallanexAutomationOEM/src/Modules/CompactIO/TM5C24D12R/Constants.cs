/*
 * Holds the filter parameter ids for the SL0 and SL1 groups of this module; both values equal
 * those in TM5C12D6T6L.
 */
namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5C24D12R
{
    static class Constants
    {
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
    }
}
