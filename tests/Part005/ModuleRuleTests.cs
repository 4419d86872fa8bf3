using System;
using System.IO;
using System.Linq;
using _3S.CoDeSys.StandIn;
using Example;
using Tests.Support;
using Xunit;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using static Tests.Support.StandInModules;

namespace Tests.Part005
{
    /// <summary>One test per module rule, through the classes created by their type GUID.</summary>
    public class ModuleRuleTests
    {
        [Fact]
        public void SlotConsumptionsAddUpToThePowerBudget()
        {
            Device module = Module("TM5SDI4D", P(0x90000002, "0") + P(0x90000200, "1") + P(0x90000201, "0")
                + P(0x90000202, "2") + P(0x90000203, "0") + P(0x90000204, "0"));
            var rules = new EditedRules("{C070CE14-256D-4cde-9326-CE8E084A25E0}", module);

            // The consumption entries 1, 3, 2, 0 and 0 sum to 6, which is written to the budget
            // parameter.
            rules.Enter(0x90000201, "3");

            Assert.Equal("3", Value(module, 0x90000201));
            Assert.Equal("6", Value(module, 0x90000002));
        }

        [Fact]
        public void MappingEntryFollowsTheOnOffChoice()
        {
            string parameters = P(0x8000001A, "1") + P(0x03020001, "0", "channel='Output'");
            // Describe is needed because turning the choice back on re-adds the mapping entry from
            // the device description.
            Describe("TM5SDO4T", parameters);
            Device module = Module("TM5SDO4T", parameters);
            var rules = new EditedRules("{C5D15BBA-020F-42d5-9D0C-DD3BABBCD921}", module);

            // Choosing 0 removes the mapping entry; choosing 1 brings it back with value 0.
            rules.Choose(0x8000001A, "0");
            Assert.Null(Value(module, 0x03020001));
            rules.Choose(0x8000001A, "1");
            Assert.Equal("0", Value(module, 0x03020001));
        }

        [Fact]
        public void APluggedModuleLosesTheMappingEntriesOfItsChannelsThatAreOff()
        {
            var output = new StringWriter();
            // Goes four levels up from the test binaries' folder to reach the example project.
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "example", "sample.project.xml");

            // Exit code 0 means the module was plugged under PLC2; the printed output keeps
            // channel 1's mapping entry and drops channel 2's.
            Assert.Equal(0, PlugCommand.Run(new[] { sample, "PLC2", "TM5SDO8TA" }, output));

            Assert.Contains("0x03020001", output.ToString());
            Assert.DoesNotContain("0x03020002", output.ToString());
        }

        [Fact]
        public void ChannelTypesArePackedIntoTheConfigurationWord()
        {
            Device module = Module("TM5SAO4L", P(0x8000001A, "0") + P(0x8000004C, "0") + P(0x03050012, "0"));
            var rules = new EditedRules("{DBBDE66A-8D37-4554-B96A-E5EB81AB3CB0}", module);

            rules.Choose(0x8000004C, "1");
            rules.Choose(0x8000001A, "1");
            // With both choices at 1 the word is 5, and after 0x8000004C goes back to 0 it is 1,
            // so that choice contributes 4 and 0x8000001A contributes 1.
            Assert.Equal("5", Value(module, 0x03050012));
            rules.Choose(0x8000004C, "0");
            Assert.Equal("1", Value(module, 0x03050012));
            Assert.Contains(0x03050012L, rules.Modified);
        }

        [Fact]
        public void AnalogInputFilterSetsBit4AndOffResetsTheFilterValues()
        {
            // The two filter values carry defaults of 1 and 2 that differ from their values 7 and
            // 8, so a reset to the defaults is visible.
            Device module = Module("TM5SAI4H", P(2147483674, "0") + P(2147483675, "0") + P(2147483731, "0") + P(50659585, "3")
                + "<Parameter id='50659587' value='7' default='1'/><Parameter id='50659590' value='8' default='2'/>");
            var rules = new EditedRules("{39DE9E48-E7CD-4bcb-8903-93FA40CBF173}", module);

            rules.Choose(2147483731, "1");
            // 3 plus bit 4 (16) gives 19; turning the filter off restores 3.
            Assert.Equal("19", Value(module, 50659585));
            rules.Choose(2147483731, "0");
            Assert.Equal("3", Value(module, 50659585));
            Assert.Equal("1", Value(module, 50659587));
            Assert.Equal("2", Value(module, 50659590));
        }

        [Fact]
        public void SsiLengthsAndChoicesMakeTheAdvancedConfigurationWord()
        {
            Device module = Module("TM5SE1SC10005", P(2147483674, "1") + P(2147483675, "1") + P(2147483676, "0")
                + P(2147483677, "0") + P(2147483678, "1") + P(50666500, "0"));
            var rules = new EditedRules("{BDE1BD5B-8D7C-456c-A969-7C7E222A0D6F}", module);

            rules.Enter(2147483676, "25");
            rules.Enter(2147483677, "24");

            // The expected 104792 adds 64, 32768 and 65536 to (25 << 8) + 24 = 6424: the bit
            // length sits in bits 8 upward and the data length in the low byte.
            Assert.Equal((64 + 32768 + 65536 + (25 << 8) + 24).ToString(), Value(module, 50666500));
        }

        [Fact]
        public void CompactIoFilterWordIsTheSumOfItsChannelChoices()
        {
            Device module = Module("TM5CAI8O8VL", P(2147483674, "0") + P(2147483675, "0") + P(2147483676, "0")
                + P(2147483677, "0") + P(50659346, "0") + P(33554522, "0"));
            var rules = new EditedRules("{AD260ECE-8302-435c-938C-1DF1D7562B0F}", module);

            rules.Choose(2147483674, "1");
            rules.Choose(2147483676, "2");

            // Channel choices 1 and 2, with the others at 0, sum to 3.
            Assert.Equal("3", Value(module, 50659346));
            // The sorting puts 33554522 first, then the four choices, and leaves the filter word
            // 50659346 out of the list.
            Assert.Equal(new long[] { 33554522, 2147483674, 2147483675, 2147483676, 2147483677 },
                rules.As<IDeviceParameterSetSorting>().FilterParameters(module.GetConnector(1).HostParameterSet).Select(p => p.Id));
        }

        [Fact]
        public void CompactIoUpdateAddsOnlyTheNewStatusEntry()
        {
            string old = P(0x02FF0001, "3");
            Describe("TM5C12D8T", old + P(0x03000802, "0") + P(0x03000803, "0"), "3.1.1.7");
            int project = Services.ObjectManager.CreateProject();
            Device module = Module("TM5C12D8T", old, "3.1.1.6");
            Guid guid = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, module, "DI_DO", -1);

            Services.DeviceManager.UpdateDevice(project, guid, Services.DeviceRepository.CreateDevice("TM5C12D8T"));

            Assert.Equal("3", Value(module, 0x02FF0001));
            Assert.NotNull(Value(module, 0x03000802));
            Assert.Null(Value(module, 0x03000803));
        }
    }
}
