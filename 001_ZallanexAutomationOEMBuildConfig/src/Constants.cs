/*
 * Holds compile-time identifiers shared by the build rules. These include numeric parameter IDs,
 * connector interface strings, block, threshold and event name strings, and module type numbers.
 * It also holds a GUID and a list of read-only PLC symbol names. The class holds no behaviour;
 * each value is meant to be compared against device, connector or parameter data read from the
 * project.
 */
using System.Collections.Generic;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    public static class Constants
    {
        internal const int NumberMaxIteration = 50;

        /// <summary>
        /// HSCParameterID below, and both LocalBlock IDs that alias it, live in the same ID space
        /// as this I/O parameter ID.
        /// </summary>
        public const int IOParameterID = 1000;
        public const int FASTIO = 4;
        /// <summary>
        /// The trailing underscore matters: BLOCK0 + "TH0" yields exactly the BLOCK0_TH0 string
        /// below, and the same holds for BLOCK1 and the HSCSTOP names.
        /// </summary>
        public const string BLOCK0 = "BLOCK0_";
        public const string BLOCK1 = "BLOCK1_";

        public const int HSCParameterID = 3000;
        public const string Th0En = "Th0En";
        public const string Th1En = "Th1En";
        public const string Th2En = "Th2En";
        public const string Th3En = "Th3En";
        /// <summary>
        /// These two name the count-mode component and its one-shot enumeration value; they are
        /// compared as exact strings.
        /// </summary>
        public const string HSCMainCountModeComponentId = "CountMode";
        public const string HSCMainOneShotEnumId = "OneShot";

        public const string EvtTh0 = "EvtTh0";
        public const string EvtTh1 = "EvtTh1";
        public const string EvtTh2 = "EvtTh2";
        public const string EvtTh3 = "EvtTh3";
        public const string EvtStop = "EvtStop";

        public const string BLOCK0_TH0 = "BLOCK0_TH0";
        public const string BLOCK0_TH1 = "BLOCK0_TH1";
        public const string BLOCK0_TH2 = "BLOCK0_TH2";
        public const string BLOCK0_TH3 = "BLOCK0_TH3";

        public const string BLOCK1_TH0 = "BLOCK1_TH0";
        public const string BLOCK1_TH1 = "BLOCK1_TH1";
        public const string BLOCK1_TH2 = "BLOCK1_TH2";
        public const string BLOCK1_TH3 = "BLOCK1_TH3";

        public const string BLOCK0_HSCSTOP = "BLOCK0_HSCSTOP";
        public const string BLOCK1_HSCSTOP = "BLOCK1_HSCSTOP";

        public const string ENCODER_TH0 = "ENCODER_TH0";
        public const string ENCODER_TH1 = "ENCODER_TH1";
        public const string ENCODER_TH2 = "ENCODER_TH2";
        public const string ENCODER_TH3 = "ENCODER_TH3";

        /// <summary>
        /// Connector interface names are compared with exact string equality, so any change in
        /// spelling or case stops a connector from matching.
        /// </summary>
        public const string TM5expansionConnector = "Zallanex.M258.TM5";
        public const string TM5manager = "TM5 Manager";

        public const string ToXbusConnector = "Zallanex.Mxxx.Xbus";
        public const string ToXbusEmbeddedConnector = "Zallanex.Mxxx.XbusEmbedded";

        /// <summary>
        /// This ID and the next are declared long, unlike the int IDs above, so a use site that
        /// needs an int must cast.
        /// </summary>
        public const long BusCycleTimeParameterId = 16777218;

        public const long BusLengthParameterId = 33488905;

        public const string CANbusConnector = "Common.CANbus.Zallanex";
        public const string CAN = "CAN";
        public const string CAN0 = "CAN0";
        public const string CAN1 = "CAN1";
        public const string CANbusM20Connector = "Zallanex.CANbus.M20";
        public const string CANbusMotionConnector = "Zallanex.CANbus.Motion";
        /// <summary>
        /// This is a different ID from CanMotionSyncCycleTimeId (256) below, even though the two
        /// are adjacent numbers.
        /// </summary>
        public const long SyncParameter = 257;
        public const string CAN0_SYNC = "CAN0_SYNC";
        public const string CAN1_SYNC = "CAN1_SYNC";

        public const string CanMotion = "CANmotion";
        public const long CanMotionSyncCycleTimeId = 256;
        public const int CanMotionSyncCycleTimeMax = 20;

        /// <summary>
        /// Id of the Encoder Parameter in the BlockParameter list
        /// </summary>
        public const long EncoderHWParameterId = 1001;
        /// <summary>
        /// Id of the Encoder Parameter in the BlockParameter list
        /// </summary>
        public const long EncoderCountingParameterId = 1002;
        /// <summary>
        /// Id of the Encoder Parameter in the BlockParameter list
        /// </summary>
        public const long EncoderScalingParameterId = 1003;

        /// <summary>
        /// Both LocalBlock IDs alias HSCParameterID, so HSC and PTO blocks share the ID 3000, and
        /// changing HSCParameterID moves both of them.
        /// </summary>
        public const long LocalBlockHSCParameterId = HSCParameterID;
        public const long LocalBlockPTOParameterId = HSCParameterID;

        #region "Functionnal Blocks identifiers"
        internal const string HSCSimpleName = "HSCSimple";
        internal const string HSCMainName = "HSCMain";
        internal const string PWMName = "PWM";
        internal const string FGName = "FreqGen";
        internal const string EncoderName = "Encoder";
        internal const string StandardEncoderName = "Standard Encoder";
        internal const string MotionEncoderName = "Motion Encoder";

        public const string EncoderModuleId = "EncoderInterface";
        public const string ENC = "ENC";
        /// <summary>
        /// This has the same value, 1002, as EncoderCountingParameterId, but is typed int rather
        /// than long.
        /// </summary>
        public const int StandardEncoderParameterId = 1002;
        /// <summary>
        /// Parameter values are held as text, so an enabled flag is matched against the string "1"
        /// and a disabled one against "0", not against numbers.
        /// </summary>
        public const string Enabled = "1";
        public const string No = "0";
        /// <summary>
        /// The Evt names above also number five: four thresholds plus the stop event.
        /// </summary>
        public const int ThresholdEventNumber = 5;

        public const string BlockParameterUsedTag = "se:BlockParameterUsed";

        #endregion

        #region "Module Types"
        /// <summary>
        /// 41000 is the same value that SerialLineRules keeps privately as PCISerialType to
        /// recognise the PCI serial slot device.
        /// </summary>
        public const int ModuleTypePCISerialLine = 41000;
        public const int ModuleTypeHSCMainOnDM72F0 = 50222;
        public const int ModuleTypeHSCMainOnDM72F1 = 50322;
        public const int ModuleTypeStandardEncoderOnEnc = 50111;
        public const int ModuleTypeStandardEncoderOnDM72F0 = 50211;
        public const int ModuleTypeStandardEncoderOnDM72F1 = 50311;
        #endregion

        /// <summary>
        /// Type GUID of the POU analyser (MSDPOUsAnalyser.POUsAnalyserManager) that the I/O use
        /// check creates through the component manager.
        /// </summary>
        public static readonly System.Guid PousAnalyserManagerGuid = new System.Guid("{7B0C5E1A-3F2D-4C8E-9A61-2D5E8F4B7C13}");

        /// <summary>
        /// List of read only symbols defined by PLC_PRG. These symbols should not be written
        /// </summary>
        public static List<string> ReadOnlyVariables = new List<string> { "ETH_R", "PLC_R", "PROFIBUS_R", "SERIAL_R", "TM5_MODULE_R" };
    }
}
