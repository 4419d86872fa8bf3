/*
 * Holds parameter ids, lookup tables and a bit-length bound for a TM5 SSI module. The tables map a
 * choice string to the long value that goes with it, and SsiBitLength checks an inclusive range.
 */
using _3S.CoDeSys.DeviceObject;
using System.Collections.Generic;

namespace Zallanex.Automation.OEM.TM5.rules
{
    /// <summary>
    /// Class containing paramaters id's
    /// </summary>
    static class TM5SE1SC10005Constants {

        #region Parameters Id

        //Constants
        public const long ClockRateId = 2147483674;
        /// <summary>
        /// Ids for consecutive parameters; each is one greater than the previous id.
        /// </summary>
        public const long DataFormatId = 2147483675;
        public const long TotalSsiBitLengthId = 2147483676;
        public const long ValidSsiBitLengthId = 2147483677;
        public const long MonoflopCheckId = 2147483678;

        /// <summary>
        /// Id of the configuration-output parameter, kept apart from the ids listed above.
        /// </summary>
        public const long ConfigOutput00Id = 50666500;

        #endregion Parameters Id

        #region Data

        /// <summary>
        /// Each table is keyed by the stored choice string ("0", "1", …); a key that is not listed
        /// is absent from the table.
        /// </summary>
        public static class Data {
            public static readonly Dictionary<string, long> MonoflopSSI = new Dictionary<string,long>() {
                { "0", 131072 },
                { "1", 65536 },
                { "2", 196608 }
            };

            public static readonly Dictionary<string, long> DataFormat = new Dictionary<string, long>() {
                { "0", 0 },
                { "1", 32768 }
            };

            public static readonly Dictionary<string, long> Baudrate = new Dictionary<string, long>() {
                { "0", 0 },
                { "1", 64 },
                { "2", 128 },
                { "3", 192 }
            };
        }

        #endregion Data

        #region Subspecifications

        /// <summary>
        /// Valid SSI bit lengths run from 0 to 32.
        /// </summary>
        public static class SsiBitLength {

            private const long Min = 0;
            private const long Max = 32;

            /// <summary>
            /// Both ends are inclusive: 0 and 32 pass, while -1 and 33 fail.
            /// </summary>
            public static bool IsValid(long value) {
                return Min <= value && value <= Max;
            }
        }
        #endregion Subspecifications

    }
}
