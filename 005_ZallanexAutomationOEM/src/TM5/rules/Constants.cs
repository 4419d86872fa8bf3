/*
 * Holds long id constants in an internal static class, so only code in the same assembly can use
 * them. Most ids sit in the 0x9000xxxx range, split into entries without a slot and entries with
 * one. The rest, such as DeviceID and VendorID, lie outside that range.
 */
namespace Zallanex.Automation.OEM.TM5.rules
{
    internal static class Constants
    {
        public const long NodeNumberId = 0x02FF0001;
        public const long BusModuleId = 0x90000000;
        public const long TerminalBlockId = 0x90000001;
        public const long SensorActuatorConsumptionId = 0x90000002;
        public const long ProvidedTM5Id = 0x90000003;
        public const long Provided24VIOId = 0x90000004;
        public const long InternalTM5Id = 0x90000005;
        public const long Internal24VIOId = 0x90000006;
        /// <summary>
        /// Has the same value, 0x0200005A, as TM5SAInTHConstants.FunctionModelId, so both names
        /// select one id.
        /// </summary>
        public const long FunctionModelId = 0x0200005A;

        //Configured Channel
        public const long TerminalBlockSlot1Id = 0x90000101;
        public const long TerminalBlockSlot2Id = 0x90000102;
        public const long TerminalBlockSlot3Id = 0x90000103;
        public const long TerminalBlockSlot4Id = 0x90000104;
        /// <summary>
        /// Each slot id adds the slot number to a base for its kind. Terminal-block slots 1 to 4
        /// are 0x90000101 to 0x90000104, so there is no slot 0 id for terminal blocks.
        /// Sensor-actuator slots 0 to 4 are 0x90000200 to 0x90000204.
        /// </summary>
        public const long SensorActuatorConsumptionSlot0Id = 0x90000200;
        public const long SensorActuatorConsumptionSlot1Id = 0x90000201;
        public const long SensorActuatorConsumptionSlot2Id = 0x90000202;
        public const long SensorActuatorConsumptionSlot3Id = 0x90000203;
        public const long SensorActuatorConsumptionSlot4Id = 0x90000204;
        public const long DeviceID = 0x02000005;
        public const long VendorID = 0x02000006;
    }
}
