/*
 * Collects the parameter ids and lookup data used by the encoder counter rules. The ids cover two
 * reference pulse and enable switch settings, preset values, encoders and several config outputs.
 * Nested classes supply the choice values stored in those settings and, for each setting, the
 * config output parameters it affects and the values involved. Callers such as TM5SPSRules compare
 * parameter text against the choice strings here, so the strings must match the stored text
 * exactly.
 */
using System;
using System.Collections.Generic;


namespace Zallanex.Automation.OEM.TM5.rules
{
    static class TM5SEnIC0nConstants
    {
        public const long ReferencePulse0Id = 2147483674;
        public const long ReferenceEnableSwitch0Id = 2147483675;
        public const long PresetValue0Id = 50661392;

        public const long ReferencePulse1Id = 2147483699;
        public const long ReferenceEnableSwitch1Id = 2147483700;
        public const long PresetValue1Id = 50661904;

        public const long Encoder00Id = 50333728;
        public const long Encoder01Id = 50334240;

        public const long ConfigOutput00Id = 50659840;
        public const long ConfigOutput01Id = 50659848;
        public const long ConfigOutput02Id = 50659850;
        public const long ConfigOutput03Id = 50659872;
        public const long ConfigOutput04Id = 50659880;
        public const long ConfigOutput05Id = 50659882;
        public const long ConfigOutput06Id = 50663432;
        public const long ConfigOutput07Id = 50663434;

        /// <summary>
        /// Maps a function model choice to its IEC data type name and value range. "0" gives INT
        /// from -32768 to 32767, and "1" gives DINT over the full int range. Any other key is
        /// absent, so indexing it would throw.
        /// </summary>
        static public readonly Dictionary<string, FunctionModelInformation> FunctionModel = new Dictionary<string, FunctionModelInformation>()
        {
            { "0", new FunctionModelInformation("INT", short.MinValue, short.MaxValue) },
            { "1", new FunctionModelInformation("DINT", int.MinValue, int.MaxValue) }
        };

        #region ReferenceEnableSwitch

        static public class ReferenceEnableSwitch
        {
            /// <summary>
            /// Choice values as they appear in a reference enable switch parameter's text.
            /// </summary>
            public const string Off = "0";
            public const string Low = "1";
            public const string High = "2";

            #region ConfigOutput

            public const UInt16 NoVal = 0;

            #endregion

            /// <summary>
            /// Picks, for one reference enable switch parameter, the two config output ids it
            /// affects and the value Val. Switch 0 takes ConfigOutput01 and 02, with Val 8 or 16
            /// depending on the device name, and any unlisted name throws. Switch 1 takes
            /// ConfigOutput04 and 05 with Val 128 for every device. Any other id returns early and
            /// leaves both ids and Val at 0.
            /// </summary>
            public class Config
            {
                public long Config1 { get; private set; }
                public long Config2 { get; private set; }
                public UInt16 Val { get; private set; }

                public Config(long parameterId, string deviceName)
                {
                    switch (parameterId)
                    {
                        case ReferenceEnableSwitch0Id:
                            Config1 = ConfigOutput01Id;
                            Config2 = ConfigOutput02Id;
                            switch (deviceName)
                            {
                                case "TM5SE1IC01024":
                                case "TM5SE2IC01024":
                                    Val = 8;
                                    break;
                                case "TM5SE1IC02505":
                                    Val = 16;
                                    break;
                                default:
                                    throw new Exception("Unknown device");
                            }
                            break;
                        case ReferenceEnableSwitch1Id:
                            Config1 = ConfigOutput04Id;
                            Config2 = ConfigOutput05Id;
                            Val = 128;
                            break;
                        default:
                            return;
                    }
                }
            }
        }

        #endregion

        #region RefPuls Edge

        static public class RefPulsEdge
        {
            /// <summary>
            /// Choice values as they appear in a reference pulse parameter's text.
            /// </summary>
            public const string Neg = "0";
            public const string Pos = "1";

            /// <summary>
            /// Gives the constants for each reference pulse parameter id; ids other than the two
            /// listed are absent.
            /// </summary>
            static public readonly Dictionary<long, IValX> Data = new Dictionary<long, IValX>
            {
                { ReferencePulse0Id, new Val0() },
                { ReferencePulse1Id, new Val1() }
            };

            #region IValX

            /// <summary>
            /// Constants for one reference pulse: Cfo, CfoNo, Pos and Neg, plus the config output
            /// parameter they belong to. Subclasses set them once, in their constructors.
            /// </summary>
            public abstract class IValX
            {
                public UInt16 Cfo { get; protected set; }
                public UInt16 CfoNo { get; protected set; }
                public UInt16 Pos { get; protected set; }
                public UInt16 Neg { get; protected set; }
                public long configOutputId { get; protected set; }
            }

            #region Val0

            /// <summary>
            /// Values for reference pulse 0, tied to ConfigOutput00Id.
            /// </summary>
            private sealed class Val0 : IValX
            {
                public Val0()
                {
                    Cfo = 4;
                    CfoNo = 0;
                    Pos = 4114;
                    Neg = 4098;
                    configOutputId = ConfigOutput00Id;
                }
            }

            #endregion

            #region Val1

            /// <summary>
            /// Values for reference pulse 1, tied to ConfigOutput03Id; as with pulse 0, Pos is Neg
            /// plus 16.
            /// </summary>
            private sealed class Val1 : IValX
            {
                public Val1()
                {
                    Cfo = 64;
                    CfoNo = 0;
                    Pos = 4118;
                    Neg = 4102;
                    configOutputId = ConfigOutput03Id;
                }
            }

            #endregion

            #endregion
        }

        #endregion

        #region FunctionModelInformation

        /// <summary>
        /// A type name and an inclusive value range for one function model, fixed at construction.
        /// </summary>
        public class FunctionModelInformation
        {
            public string Type { get; private set; }
            public long Min { get; private set; }
            public long Max { get; private set; }

            public FunctionModelInformation(string type, long min, long max)
            {
                Type = type;
                Min = min;
                Max = max;
            }
        }

        #endregion
    }
}
