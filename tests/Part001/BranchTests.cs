/*
 * Tests the edge cases of the build checks: exclusion from the build, which task is named when a
 * priority is taken twice, when the same fault is a warning and when an error, ranges and their
 * bounds, and the command-line build on two sample projects. Each test writes a small device, task
 * or POU fragment, runs one check named by a GUID constant of BuildRuleTests, and compares the
 * messages it returns, each written as "severity: object: text". Where a whole list is expected,
 * Assert.Equal also checks the order of the messages.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using static Tests.Part001.BuildRun;
using static Tests.Part001.Fragments;
using static Tests.Part001.BuildRuleTests;

namespace Tests.Part001
{
    /// <summary>The branches the build checks rest on.</summary>
    public class BranchTests
    {
        /// <summary>
        /// In a normal C# string "\\n" is a backslash followed by n, so the expected messages hold
        /// those two characters and no line break.
        /// </summary>
        private const string Reserved = " is reserved by the M258 hardware platform.\\nThis address can't be configured in the 'I/O Plan'.";

        [Fact]
        public void ExcludedDeviceOrApplicationIsNotChecked()
        {
            // The {0} slot takes extra attributes for the device and the {1} slot takes them for
            // the application, so one template serves all three cases.
            string project = "<Project><Device name='PLC' type='4096' id='1' deviceName='M258' {0}><PlcLogic name='Logic'>"
                + "<Application name='App' {1}><TaskConfiguration name='Tasks'/></Application></PlcLogic></Device></Project>";
            // With nothing excluded there is one message, because the application is named 'App',
            // as ApplicationMustBeNamedApplication shows.
            Assert.Single(RunProject(ApplicationName, string.Format(project, "", "")));
            // Marking the device excluded also silences the application under it.
            Assert.Empty(RunProject(ApplicationName, string.Format(project, "excludeFromBuild='true'", "")));
            // Here the application itself carries the attribute.
            Assert.Empty(RunProject(TaskName, string.Format(project, "", "excludeFromBuild='true'")));
        }

        [Fact]
        public void SecondApplicationBesideTheFirstIsRefused()
        {
            // The first application is named 'Application' and passes; only the one beside it is
            // reported, under its own name.
            string project = "<Project><Device name='PLC' type='4096' id='1' deviceName='M258'><PlcLogic name='Logic'>"
                + "<Application name='Application'/><Application name='Second'/></PlcLogic></Device></Project>";
            Assert.Equal(new[] { "error: Second: The 'Second' IEC Application name is already used!", "error: Second: The 'Second' IEC Application name is already used!" },
                RunProject(ApplicationUniqueness, project));
        }

        [Fact]
        public void MastTaskMayFreewheelButNotWaitForAnEvent()
        {
            // Only the kind matters here: a freewheeling MAST passes, and an external MAST bound
            // to an event gives one message.
            Assert.Empty(Run(TaskName, "", Task("MAST", "Freewheeling", 1)));
            Assert.Single(Run(TaskName, "", Task("MAST", "External", 1, "CAN0_SYNC")));
        }

        [Fact]
        public void EachLaterTaskOfATakenPriorityIsNamedWithTheFirst()
        {
            // Mast has priority 1, as TwoTasksWithOnePriorityAreRefused shows. A, with priority 2,
            // passes. B and C both repeat priority 1, and each message names MAST as the first
            // holder of that priority, not B. C is external, so the kind of task does not change
            // the check.
            Assert.Equal(new[]
            {
                "error: B: Only one Task with the same priority is authorised!\nTask 'MAST' and Task 'B' have the same priority : 1.",
                "error: C: Only one Task with the same priority is authorised!\nTask 'MAST' and Task 'C' have the same priority : 1.",
            }, Run(TaskPriority, "", Mast + Task("A", "Cyclic", 2) + Task("B", "Cyclic", 1) + Task("C", "External", 1, "X")));
        }

        [Fact]
        public void SyncTaskWithoutSyncIsAWarningOnlyWhenASyncModuleExists()
        {
            // This is an external task of priority 0 bound to CAN0_SYNC, the same task that
            // CanSyncNeedsItsTask accepts when the flag is "TRUE".
            string tasks = Mast + Task("Sync", "External", 0, "CAN0_SYNC");
            // With a motion module whose flag is "FALSE", the task is only a warning. With
            // Can0("") and no module, the same task is an error.
            List<string> withModule = Run(CanSyncEvents, Can0(CanMotion("4000", "FALSE")), tasks);
            List<string> withoutModule = Run(CanSyncEvents, Can0(""), tasks);
            Assert.Single(withModule);
            Assert.StartsWith("warning: Sync: Synchronization configuration error!", withModule[0]);
            Assert.Single(withoutModule);
            Assert.StartsWith("error: Sync: Synchronization configuration error!", withoutModule[0]);
            // A cyclic task gives no message even though it names the same event.
            Assert.Empty(Run(CanSyncEvents, Can0(CanMotion("4000", "FALSE")), Mast + Task("Sync", "Cyclic", 0, "CAN0_SYNC")));
        }

        [Fact]
        public void TaskOnAnInputThatIsNoEventIsRefused()
        {
            // The third argument "1" makes I2 a plain input, while InputEventNeedsItsTask uses "0"
            // and the same task passes there. The message names the event and the address the I/O
            // plan lacks.
            Assert.Equal(new[] { "error: OnInput: The task 'BLOCK0_I2' is configured with 'IOEvent' but no '%IX0.4.15' address exists in the 'I/O Plan'." },
                Run(IOEvents, ExpertIO(IoGroup(Function("Input_I2", "I2", "1"))), Mast + Task("OnInput", "External", 2, "BLOCK0_I2")));
        }

        [Fact]
        public void StopEventCountsOnlyInOneShotMode()
        {
            // The {0} slot picks the counting mode: 0 is One shot and 1 is Modulo, as the enum
            // values show.
            string count = "<Element id='CountMode' name='Mode' type='INT' value='{0}'><Enum id='OneShot' name='One shot' value='0'/><Enum id='Modulo' name='Modulo' value='1'/></Element>";
            // Both thresholds are unchecked and EvtStop is set to "1".
            string oneShot = ExpertIO(Hsc(Thresholds("0", "0") + E("EvtStop", "1") + string.Format(count, "0")));
            Assert.Equal(new[] { "error: HSC0: The 'EvtStop' Task uses a HSC event but the corresponding Threshold is not checked in device configuration!" },
                Run(HscEvents, oneShot));
            // In one-shot mode, adding a task on BLOCK0_HSCSTOP removes the message.
            Assert.Empty(Run(HscEvents, oneShot, Mast + Task("Stop", "External", 2, "BLOCK0_HSCSTOP")));
            // In Modulo mode there is no message even without that task.
            Assert.Empty(Run(HscEvents, ExpertIO(Hsc(Thresholds("0", "0") + E("EvtStop", "1") + string.Format(count, "1")))));
        }

        [Fact]
        public void ReservedDirectAddressesAndCalledPous()
        {
            // Q1 carries Pwm and I0 carries Counter, and channel 1 at %IW0 is named Word, so the
            // checked code can reach a reserved location both by an address and by a variable
            // name.
            string device = ExpertIO(IoGroup(Function("Pwm", "Q1") + Function("Counter", "I0"), Channel(1, "%IW0", "Word")));
            // The first child of an Assign is the target. PLC_PRG only reads %QX0.1, which gives a
            // warning. Sub writes it, which gives an error, and Sub reads Word, which gives a
            // warning. Sub is checked only because PLC_PRG calls it. Writing %QX0.2 gives no
            // message at all.
            string code = "<POU name='PLC_PRG'><Assign><Variable name='x'/><Address>%QX0.1</Address></Assign><Call pou='Sub'/></POU>"
                + "<POU name='Sub'><Assign><Address>%QX0.1</Address><Variable name='x'/></Assign><Assign><Variable name='x'/><Variable name='Word'/></Assign>"
                + "<Assign><Address>%QX0.2</Address><Variable name='x'/></Assign></POU>";
            Assert.Equal(new[]
            {
                "warning: PLC_PRG: The address defines in '%QX0.1'" + Reserved,
                "error: Sub: The address defines in '%QX0.1'" + Reserved,
                "warning: Sub: The address defines in 'Word'" + Reserved,
            }, Run(IOUsed, device, pous: code));
        }

        [Fact]
        public void IOSupplyOverdrawIsAWarningAndASupplyModuleFeedsTheModulesAfterIt()
        {
            // A draws 600 mA and B draws 500 mA: 600 + 500 = 1100 mA, which is more than the 1000
            // mA supply. The warning names B, the module that crosses the limit. An overdraw on
            // the TM5 bus itself is an error instead, as PowerBudgetOfTheIOBus shows.
            Assert.Equal(new[] { "warning: Application: The modules fed by 'TM5_Bus' draw 1100 mA on the 24 VDC I/O supply, more than its 1000 mA, from 'B' on." },
                Run(PowerConsumption, Tm5Bus("1000", 4, Tm5Module("A", 100, 600, 0) + Tm5Module("B", 100, 500, 0))));
            // The module Supply adds 800 mA for those after it. A's 600 mA stays within 1000 mA
            // and B's 500 mA within 800 mA, so no message.
            Assert.Empty(Run(PowerConsumption, Tm5Bus("1000", 4, Tm5Module("A", 100, 600, 0) + Tm5Module("Supply", 100, 0, 800) + Tm5Module("B", 100, 500, 0))));
        }

        [Fact]
        public void InputAndOutputModulesCountSeparately()
        {
            string modules = "";
            // Each pass adds one input module (moduleId 70) and one output module (72), giving six
            // slaves in all.
            for (int i = 0; i < 3; i++)
                modules += "<Device name='In" + i + "' type='71' id='PB' moduleId='70' deviceName='S'/><Device name='Out" + i + "' type='71' id='PB' moduleId='72' deviceName='S'/>";
            // Six slaves, three of each kind, pass, while four input slaves fail in
            // FieldbusMasterDataSize, so the two kinds are counted apart.
            Assert.Empty(Run(ProfibusDP, Pci("<Device name='DP' type='70' id='101a 0034' deviceName='DP'>" + modules + "</Device>")));
        }

        [Fact]
        public void DisabledModuleIsNotReportedForTheRunStopInput()
        {
            // RunStopInputOnABlockOfTheModule gets an error from ExpertIO("", "1"); the added
            // disable attribute removes it.
            Assert.Empty(Run(RunStopAlarm, ExpertIO("", "1", "disable='true'")));
        }

        [Fact]
        public void AsciiFrameNeedsOneWayToEnd()
        {
            // The slots are, in order: start character, first end character, second end character,
            // received length and received timeout. Only the start character has a declared range,
            // 0..255.
            string frame = "<Parameter id='10010' name='ASCII' type='CFG'>" + E("CharFrameStart", "{0}", "min='0' max='255'") + E("CharFrameEnd1", "{1}") + E("CharFrameEnd2", "{2}")
                + E("FrameLengthReceived", "{3}") + E("FrameReceivedTimeout", "{4}") + "</Parameter>";
            const string line = "On a Serial line interface, ";
            // With every value 0, there is no way to end a frame.
            Assert.Equal(new[] { "error: Manager: " + line + "the second mode stop bit must be defined to TRUE (stop = true mode enabled)." },
                Run(SerialLine, Serial1("9600", "8", 41100, string.Format(frame, 0, 0, 0, 0, 0))));
            // An end character together with a length and a timeout is refused the other way
            // round.
            Assert.Equal(new[] { "error: Manager: " + line + "the second mode stop bit must be defined to FALSE (stop = true mode disabled)." },
                Run(SerialLine, Serial1("9600", "8", 41100, string.Format(frame, 0, 13, 0, 10, 100))));
            // A second end character without a first is refused.
            Assert.Equal(new[] { "error: Manager: " + line + "the first end character must be defined when using 'Frame received' mode!" },
                Run(SerialLine, Serial1("9600", "8", 41100, string.Format(frame, 0, 0, 10, 0, 100))));
            // With 7 data bits this frame gives only the data-format message.
            Assert.Equal(new[] { "error: Manager: " + line + "the supported data formats are limited to:\n\n7E1, 7O1, 8E1, 8O1, 7E2, 7O2, 8E2, 8O2, 8N1, 8N2 & 7N2" },
                Run(SerialLine, Serial1("9600", "7", 41100, string.Format(frame, 200, 13, 0, 0, 0))));
            // The same 7 data bits give only the range message once the start character is 300,
            // which is outside 0..255.
            Assert.Equal(new[] { "error: Manager: The value 300 of 'ASCII.CharFrameStart' of 'Manager' is out of its range 0..255." },
                Run(SerialLine, Serial1("9600", "7", 41100, string.Format(frame, 300, 13, 0, 0, 0))));
        }

        [Fact]
        public void ModbusModeMustMatchTheDataBits()
        {
            string modbus = "<Parameter id='10020' name='Modbus' type='CFG'>" + E("Mode", "{0}") + E("InterframeDelay", "10") + E("Address", "1") + "</Parameter>";
            // Mode 0 passes with 8 data bits and mode 1 passes with 7; mode 0 with 7 bits gives
            // one message.
            Assert.Empty(Run(SerialLine, Serial1("9600", "8", 41101, string.Format(modbus, 0))));
            Assert.Empty(Run(SerialLine, Serial1("9600", "7", 41101, string.Format(modbus, 1))));
            Assert.Single(Run(SerialLine, Serial1("9600", "7", 41101, string.Format(modbus, 0))));
        }

        [Fact]
        public void IOScannerModeAndInterframeDelay()
        {
            // The Mode value is written in double quotes, so the formatted text brings its own
            // single quotes, for example 'RTU'.
            string scanner = "<Device name='Scanner' type='90' id='IOS' deviceName='IO scanner'><Connector id='1' interface='Zallanex.Mxxx.Serial1' role='Child'/>"
                + "<Connector id='2' interface='Zallanex.ModbusSerial' role='Parent'><Parameter id='9000' name='Mode' type='STRING' value=\"{0}\"/>"
                + "<Parameter id='9002' name='Delay' type='UINT' value='{1}'/></Connector></Device>";
            string line = "<Connector id='14' interface='Zallanex.Mxxx.Serial1' role='Parent' explicit='true' visibleName='Serial_Line_1'>" + LineSettings("9600", "8") + "{0}</Connector>";
            // RTU with a 5 ms delay passes at 9600 bauds.
            Assert.Empty(Run(SerialLine, string.Format(line, string.Format(scanner, "'RTU'", 5))));
            // ASCII mode brings the first message, and a 4 ms delay, below the 5 ms minimum at
            // 9600 bauds, brings the second.
            Assert.Equal(new[]
            {
                "error: Scanner: Modbus read/write request on %MMF or %MMI address when TM238Z module is inserted (to be replaced by %MW)\nparam[0] = device name\nparam[1] = parameter name",
                "error: Scanner: The interframe delay of 'Scanner' must be at least 5 ms at 9600 bauds.",
            }, Run(SerialLine, string.Format(line, string.Format(scanner, "'ASCII'", 4))));
        }

        [Fact]
        public void OneSerialLineCardAtMost()
        {
            string card = "<Device name='Card{0}' type='41000' id='PCI_SERIAL' deviceName='Card'><Connector id='1' interface='Zallanex.Mxxx.PCI' role='Child'/></Device>";
            Assert.Empty(Run(SerialLine, Pci(string.Format(card, 1))));
            // A second card is reported once, under the object name "-".
            Assert.Equal(new[] { "error: -: The M258 Profibus Client Controller can manage up to 3 PCI cards." },
                Run(SerialLine, Pci(string.Format(card, 1) + string.Format(card, 2))));
        }

        [Fact]
        public void BuildCommandPassesTheGoodSampleAndFailsTheBrokenOne()
        {
            var output = new StringWriter();
            OpenAsPrimary(Sample("build-ok.project.xml")).Close();
            // The good sample returns 0 and writes nothing, which the next line checks before the
            // same writer is reused.
            Assert.Equal(0, Example.BuildCommand.Run(new[] { Sample("build-ok.project.xml") }, output));
            Assert.Equal("", output.ToString());
            // The broken sample returns 1. Since the first run wrote nothing, the text searched
            // comes only from this run.
            Assert.Equal(1, Example.BuildCommand.Run(new[] { Sample("build-broken.project.xml") }, output));
            Assert.Contains("error: App: The application must have a name!", output.ToString());
        }

        private static string Sample(string name)
        {
            // Walks up from the test binaries' folder to the first folder whose example subfolder
            // holds the file. If no folder does, GetDirectoryName at the root gives null and
            // Path.Combine throws ArgumentNullException.
            string dir = System.AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "example", name)))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "example", name);
        }
    }
}
