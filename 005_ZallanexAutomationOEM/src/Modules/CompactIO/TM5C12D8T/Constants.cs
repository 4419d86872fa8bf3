/*
 * Holds parameter identifiers as long constants, each nested in a small class for one filter or
 * status-info entry, so that rule code can use them as switch case labels; each status-info class
 * pairs a status identifier with a dynamic parameter identifier.
 */
namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5C12D8T
{
    static class Constants
    {
        public class FilterOne
        {
            public const long FilterId = 0x3050012;
        }

        public class FilterTwo
        {
            public const long FilterId = 0x3050032;
        }

        public class FilterThree
        {
            public const long FilterId = 0x3050052;
        }
        
        public class StatusInfoOne
        {
            public const long StatusInfoId = 0x80000065;
            public const long DynamicParameterId = 0x300007E;
        }
        public class StatusInfoTwo
        {
          
             public const long StatusInfoId = 0x8000007E;
            public const long DynamicParameterId = 0x300009E;
        }
    }
}
