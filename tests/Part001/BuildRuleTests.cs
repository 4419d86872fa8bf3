/*
 * Tests each build check once: most tests first show that a minimal valid configuration gives no
 * message, then that one broken value gives exactly the expected text. The GUID constants name the
 * checks, and BranchTests imports them with using static for its own edge cases. Run, RunProject
 * and the fragment builders come from BuildRun and Fragments, imported the same way.
 */
using System.Collections.Generic;
using Xunit;
using static Tests.Part001.BuildRun;
using static Tests.Part001.Fragments;

namespace Tests.Part001
{
    /// <summary>One test per build check, through the rule created by its type GUID.</summary>
    public class BuildRuleTests
    {
        /// <summary>
        /// BranchTests also uses these constants, so changing one changes the check that both test
        /// classes run.
        /// </summary>
        public const string ApplicationName = "{6F5FCA54-952B-426a-803B-544BDCB6AF72}";
        public const string ApplicationUniqueness = "{BC4C5077-C08E-4144-8C92-A6980FFCB03F}";
        public const string TaskName = "{5BA19828-14F0-48d4-83F7-775A8CA5E0B1}";
        public const string TaskPriority = "{557E1A87-3EDE-4372-93C2-ACB4DBD73C1E}";
        public const string BusCycleTime = "{CFB7E255-6E0C-438b-BA26-A1CA1406863A}";
        public const string MaxNumberModules = "{BA6CAA76-10E8-408b-9839-71E56B79C7C5}";
        public const string MotionTask = "{ED872BCF-403C-4f2e-BE6E-5B0FE42C8D39}";
        public const string CanSyncEvents = "{9DC926AF-F7D6-42ab-8CE7-D1BB797A25B3}";
        public const string EthernetIP = "{AFB5A7A2-B6B3-4076-9492-1FB3DA3519D0}";
        public const string ExpertIO = "{683F3CFA-89D3-4eff-814B-09E28B01EB94}";
        public const string IOEvents = "{35E894C1-85D8-47d6-8F8B-711873A46919}";
        public const string HscEvents = "{287D6AB4-66E1-4d34-A334-75501958650F}";
        public const string IOUsed = "{C0099BDD-35C4-4b22-B181-B55EE545F865}";
        public const string PowerConsumption = "{57C67D3E-DA4C-4bac-ACF7-3762A767D5D4}";
        public const string ProfibusDP = "{4400981E-0A30-414c-9FDB-79D54DCF7F52}";
        public const string RunStopAlarm = "{95712AE9-B6C4-45b1-B505-C5092B7D710F}";
        public const string SerialLine = "{874BFAE3-2615-40f1-B9E9-25290E772659}";

        [Fact]
        public void ApplicationMustBeNamedApplication()
        {
            // An empty fragment with the default application name gives no message.
            Assert.Empty(Run(ApplicationName, ""));
            // Any other name, here App, is reported under that name.
            Assert.Equal(new[] { "error: App: The application must have a name!" }, Run(ApplicationName, "", application: "App"));
        }

        [Fact]
        public void NestedApplicationIsRefused()
        {
            Assert.Empty(Run(ApplicationUniqueness, ""));
            // An application nested among the POUs is reported under the outer application's name.
            Assert.Equal(new[] { "error: Application: The 'Application' IEC Application name is already used!" },
                Run(ApplicationUniqueness, "", pous: "<Application name='Inner'/>"));
        }

        [Fact]
        public void TaskConfigurationNeedsACyclicMastTask()
        {
            Assert.Empty(Run(TaskName, ""));
            // A task named MAIN instead of MAST is reported under the task configuration 'Tasks'.
            Assert.Equal(new[] { "error: Tasks: The task 'MAST' must have a name!" }, Run(TaskName, "", Task("MAIN", "Cyclic", 1)));
        }

        [Fact]
        public void TwoTasksWithOnePriorityAreRefused()
        {
            // The message names MAST and the repeated priority 1.
            Assert.Equal(new[] { "error: Second: Only one Task with the same priority is authorised!\nTask 'MAST' and Task 'Second' have the same priority : 1." },
                Run(TaskPriority, "", Mast + Task("Second", "Cyclic", 1)));
        }

        [Fact]
        public void BusCycleTimeMustCoverTheModules()
        {
            // A 1000 µs cycle passes with one module.
            Assert.Empty(Run(BusCycleTime, Tm5("1000", 4, 100)));
            // Here 150 µs is below the 177 µs that the message gives as the need, so the check
            // fails.
            Assert.Equal(new[] { "error: Application: The bus cycle time of 'TM5_Manager' (150 µs) is shorter than its 3 modules and 2 m of bus need (177 µs)." },
                Run(BusCycleTime, Tm5("150", 4, 100, 100)));
        }

        [Fact]
        public void ModuleCountLimit()
        {
            // With 2 as the second argument, two modules pass.
            Assert.Empty(Run(MaxNumberModules, Tm5("1000", 2, 100, 100)));
            // A third module brings exactly one message.
            List<string> messages = Run(MaxNumberModules, Tm5("1000", 2, 100, 100, 100));
            Assert.Equal(new[] { "error: TM5_Bus: C_Module '3' is referenced by 'T_Counter' in program '2', A 'CountModuleStart' or 'CountModuleTouchTarget' Instruction must be used in the program" }, messages);
        }

        [Fact]
        public void CanMotionCycleLimit()
        {
            // 20000 passes and 20001 fails, so the limit itself is allowed.
            Assert.Empty(Run(MotionTask, Can0(CanMotion("20000", "FALSE"))));
            Assert.Equal(new[] { "error: Axis: 'Axis' is configured with a cycle period greater than 20ms." }, Run(MotionTask, Can0(CanMotion("20001", "FALSE"))));
        }

        [Fact]
        public void CanSyncNeedsItsTask()
        {
            // With the flag "TRUE", a motion module needs an external task of priority 0 on
            // CAN0_SYNC.
            Assert.Empty(Run(CanSyncEvents, Can0(CanMotion("4000", "TRUE")), Mast + Task("Sync", "External", 0, "CAN0_SYNC")));
            // Without that task there is one error, under the axis name.
            List<string> messages = Run(CanSyncEvents, Can0(CanMotion("4000", "TRUE")));
            Assert.Single(messages);
            Assert.StartsWith("error: Axis: Synchronization task error!\nChange the priority of 'CAN0' Task.", messages[0]);
        }

        [Fact]
        public void EthernetIPSizesInRange()
        {
            string scanner = "<Connector id='12' interface='Common.Ethernet' role='Parent' explicit='true' visibleName='Ethernet'>"
                + "<Device name='EIP' type='120' id='0000 0002' deviceName='EIP'><Connector id='1' interface='Common.Ethernet' role='Child'>"
                + "<Parameter id='0' name='Out' type='UINT' value='{0}'/><Parameter id='1' name='In' type='UINT' value='{1}'/></Connector></Device></Connector>";
            // Out 150 and In 149 pass.
            Assert.Empty(Run(EthernetIP, string.Format(scanner, 150, 149)));
            // Out 190 and In 99 bring one message each, transmission first.
            Assert.Equal(new[] { "error: EIP: M258 leads up to '150' transmission bits", "error: EIP: M258 leads up to '100' reception bits" },
                Run(EthernetIP, string.Format(scanner, 190, 99)));
        }

        [Fact]
        public void ExpertIOValuesAndConflicts()
        {
            // 65535 is the declared maximum and passes.
            Assert.Empty(Run(ExpertIO, ExpertIO(Hsc(E("Preset", "65535", "min='0' max='65535'")) + IoGroup(Function("Counter", "I0")))));
            // 65536 breaks the range, and Event on I0, the input Counter already holds, brings the
            // location conflict.
            Assert.Equal(new[]
            {
                "error: HSC0: The value 65536 of 'HSC.Preset' of 'HSC0' is out of its range 0..65535.",
                "error: Expert: \"Location ‘Terminal%'I0.0'' already in use by \"Expert____%'Counter, Event''\"",
            }, Run(ExpertIO, ExpertIO(Hsc(E("Preset", "65536", "min='0' max='65535'")) + IoGroup(Function("Counter", "I0") + Function("Event", "I0")))));
            // Prefixing Excluded still leaves both messages.
            Assert.Equal(2, Run(ExpertIO, Excluded + ExpertIO(Hsc(E("Preset", "65536", "min='0' max='65535'")) + IoGroup(Function("Counter", "I0") + Function("Event", "I0")))).Count);
        }

        [Fact]
        public void InputEventNeedsItsTask()
        {
            string device = ExpertIO(IoGroup(Function("Event_I2", "I2", "0")));
            // The flag "0" makes I2 an event input, and a task bound to BLOCK0_I2 satisfies it.
            Assert.Empty(Run(IOEvents, device, Mast + Task("OnInput", "External", 2, "BLOCK0_I2")));
            // Without that task, the message is reported under the function's name, Event_I2.
            Assert.Equal(new[] { "error: Event_I2: The task 'BLOCK0_I2' is configured with the 'BLOCK0_I2' event but this event doesn't exist in this M258 device!" },
                Run(IOEvents, device));
        }

        [Fact]
        public void HscThresholdsAndTasksMatch()
        {
            // Only the first threshold is checked.
            string device = ExpertIO(Hsc(Thresholds("1", "0")));
            // A task on BLOCK0_TH0 matches that threshold.
            Assert.Empty(Run(HscEvents, device, Mast + Task("Th0", "External", 2, "BLOCK0_TH0")));
            // A task on TH1 is refused, and the missing TH0 task brings the HSC0 message after it.
            Assert.Equal(new[]
            {
                "error: Th1: The 'Th1' Task is configured with 'External Event' but the 'BLOCK0_TH1' event HSC doesn't exist in configuration!",
                "error: HSC0: The 'Th0En' Task uses a HSC event but the corresponding Threshold is not checked in device configuration!",
            }, Run(HscEvents, device, Mast + Task("Th1", "External", 2, "BLOCK0_TH1")));
        }

        [Fact]
        public void CodeOnReservedIO()
        {
            // Count, at %IX0.0, is reserved by Counter on I0; Free, at %IX0.1, is not reserved.
            string device = ExpertIO(IoGroup(Function("Counter", "I0"), Channel(1, "%IX0.0", "Count") + Channel(2, "%IX0.1", "Free")));
            string code = "<POU name='PLC_PRG'><Assign><Variable name='x'/><Variable name='Count'/></Assign>"
                + "<Assign><Variable name='Free'/><Variable name='x'/></Assign><Assign><Variable name='Count'/><Variable name='x'/></Assign></POU>";
            // Reading Count gives a warning, writing it gives an error, and writing Free gives no
            // message.
            Assert.Equal(new[]
            {
                "warning: PLC_PRG: The address defines in 'Count' is reserved by the M258 hardware platform.\\nThis address can't be configured in the 'I/O Plan'.",
                "error: PLC_PRG: The address defines in 'Count' is reserved by the M258 hardware platform.\\nThis address can't be configured in the 'I/O Plan'.",
            }, Run(IOUsed, device, pous: code));
            // a POU that calls itself comes first; the POU after it is still scanned
            string loopFirst = "<Task name='MAST' kind='Cyclic' priority='1'><Pou name='Loop'/><Pou name='PLC_PRG'/></Task>";
            // The two messages are the same as above, so the self-call neither hides PLC_PRG nor
            // repeats its messages.
            Assert.Equal(2, Run(IOUsed, device, loopFirst, "<POU name='Loop'><Call pou='Loop'/></POU>" + code).Count);
        }

        [Fact]
        public void PowerBudgetOfTheIOBus()
        {
            // 500 + 500 = 1000 mA, exactly the budget, passes.
            Assert.Empty(Run(PowerConsumption, Tm5("1000", 4, 500, 500)));
            // 500 + 600 = 1100 mA is over the budget, and the error names Module1. On the 24 VDC
            // supply the same overdraw is only a warning, as BranchTests shows.
            Assert.Equal(new[] { "error: Module1: The modules fed by 'TM5_Bus' draw 1100 mA on the TM5 bus, more than its 1000 mA, from 'Module1' on." },
                Run(PowerConsumption, Tm5("1000", 4, 500, 600)));
        }

        [Fact]
        public void FieldbusMasterDataSize()
        {
            string slave = "<Device name='S{0}' type='71' id='PB' moduleId='70' deviceName='S'/>";
            string master = "<Device name='DP' type='70' id='101a 0034' deviceName='DP'>{0}</Device>";
            // Three slaves pass.
            Assert.Empty(Run(ProfibusDP, Pci(string.Format(master, string.Format(slave, 1) + string.Format(slave, 2) + string.Format(slave, 3)))));
            // The fourth slave, S4, is reported.
            Assert.Equal(new[] { "error: S4: On the '244' PCI module, up to 8 Profibus nodes are authorized." },
                Run(ProfibusDP, Pci(string.Format(master, string.Format(slave, 1) + string.Format(slave, 2) + string.Format(slave, 3) + string.Format(slave, 4)))));
            // Prefixing Excluded still leaves that one message.
            Assert.Single(Run(ProfibusDP, Excluded + Pci(string.Format(master, string.Format(slave, 1) + string.Format(slave, 2) + string.Format(slave, 3) + string.Format(slave, 4)))));
        }

        [Fact]
        public void RunStopInputOnABlockOfTheModule()
        {
            // An empty module with no second argument passes.
            Assert.Empty(Run(RunStopAlarm, ExpertIO("")));
            // With "1" as the second argument there is one error, under Expert.
            List<string> messages = Run(RunStopAlarm, ExpertIO("", "1"));
            Assert.Single(messages);
            Assert.StartsWith("error: Expert: The I/O Configuration is unauthorized in Run mode :\n\nRemove the module referenced by %'Run/Stop input'", messages[0]);
        }

        [Fact]
        public void SerialLineBaudRate()
        {
            string ascii = "<Parameter id='10010' name='ASCII' type='CFG'>" + E("CharFrameStart", "0") + E("CharFrameEnd1", "13") + E("CharFrameEnd2", "0")
                + E("FrameLengthReceived", "0") + E("FrameReceivedTimeout", "0") + "</Parameter>";
            // 38400 bauds, the maximum, passes.
            Assert.Empty(Run(SerialLine, Serial1("38400", "8", 41100, ascii)));
            // 57600 bauds is reported under the line's visible name.
            Assert.Equal(new[] { "error: Serial_Line_1: On a Serial line interface, the maximum baudrate is limited to 38400 bauds!" },
                Run(SerialLine, Serial1("57600", "8", 41100, ascii)));
            // Prefixing Excluded still leaves the baud-rate message.
            Assert.Single(Run(SerialLine, Excluded + Serial1("57600", "8", 41100, ascii)));
        }
    }
}
