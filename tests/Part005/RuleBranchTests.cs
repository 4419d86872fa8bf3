using System;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Tests.Support;
using Xunit;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using static Tests.Support.StandInModules;

namespace Tests.Part005
{
    /// <summary>The rules, branches and error paths the jobs M1–M8 rest on.</summary>
    public class RuleBranchTests
    {
        private const string Generic = "{C070CE14-256D-4cde-9326-CE8E084A25E0}";

        [Fact]
        public void SlotValuesAreCheckedAgainstTheirBounds()
        {
            var rules = new EditedRules(Generic, Module("TM5SDI4D", P(0x90000003, "100", "min='0' max='500'")));

            Assert.True(rules.Rules.CheckRules(0x90000003, "", EditedRules.Number("500")));
            Assert.False(rules.Rules.CheckRules(0x90000003, "", EditedRules.Number("501")));
        }

        [Fact]
        public void NodeNumbersAreUniqueOnTheBusAndFollowTheBusModule()
        {
            string parameters = P(0x90000000, "1") + P(0x02FF0001, "0", "min='0' max='250'");
            int project = Services.ObjectManager.CreateProject();
            Guid plc = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, Module("PLC", ""), "PLC", -1);
            Device neighbour = Module("TM5SDI4D", parameters.Replace("value='0'", "value='4'"));
            Device module = Module("TM5SDI4D", parameters.Replace("value='0'", "value='2'"));
            Services.ObjectManager.AddObject(project, plc, Guid.Empty, neighbour, "A", -1);
            Services.ObjectManager.AddObject(project, plc, Guid.Empty, module, "B", -1);
            var rules = new EditedRules(Generic, module);

            Assert.False(rules.Rules.CheckRules(0x02FF0001, "", EditedRules.Number("4")));
            Assert.False(rules.Rules.CheckRules(0x02FF0001, "", EditedRules.Number("251")));
            Assert.True(rules.Rules.CheckRules(0x02FF0001, "", EditedRules.Number("5")));
            Assert.True(rules.Rules.IsEnabled(0x02FF0001, ""));

            rules.Choose(0x90000000, "0");

            Assert.Equal("0", Value(module, 0x02FF0001));
            Assert.Contains(0x02FF0001L, rules.Modified);
            Assert.False(rules.Rules.IsEnabled(0x02FF0001, ""));
        }

        [Fact]
        public void MappingEntriesAreSafeToAddAndRemoveTwice()
        {
            string parameters = P(0x8000001A, "1") + P(0x8000001B, "1") + P(0x03020001, "0", "channel='Output'") + P(0x03020002, "0", "channel='Output'");
            Describe("TM5SDO8TA", parameters);
            Device module = Module("TM5SDO8TA", parameters);
            var rules = new EditedRules("{3C6CC0E4-8AA4-4ec4-9D0B-D01FFE7E91F6}", module);

            rules.Choose(0x8000001B, "1");
            rules.Choose(0x8000001B, "0");
            rules.Choose(0x8000001B, "0");
            Assert.Null(Value(module, 0x03020002));
            rules.Choose(0x8000001B, "1");
            rules.Choose(0x8000001B, "1");
            Assert.Single(module.GetConnector(1).HostParameterSet.Cast<IParameter>(), p => p.Id == 0x03020002);
            Assert.NotNull(Value(module, 0x03020001));
        }

        [Fact]
        public void AnEnumerationWithOneValueIsDisabled()
        {
            Device module = Module("TM5SAO4L",
                "<Parameter id='2147483674' value='0'><Enum id='V' value='0'/></Parameter>"
                + "<Parameter id='2147483699' value='0'><Enum id='V' value='0'/><Enum id='A' value='1'/></Parameter>");
            var rules = new EditedRules("{DBBDE66A-8D37-4554-B96A-E5EB81AB3CB0}", module);

            Assert.False(rules.Rules.IsEnabled(2147483674, ""));
            Assert.True(rules.Rules.IsEnabled(2147483699, ""));
        }

        [Fact]
        public void SsiDataLengthMayNotExceedTheBitLength()
        {
            Device module = Module("TM5SE1SC10005", P(2147483676, "25") + P(2147483677, "24"));
            var rules = new EditedRules("{BDE1BD5B-8D7C-456c-A969-7C7E222A0D6F}", module);

            Assert.False(rules.Rules.CheckRules(2147483677, "", "26"));
            Assert.False(rules.Rules.CheckRules(2147483676, "", "23"));
            Assert.False(rules.Rules.CheckRules(2147483676, "", "33"));
            Assert.True(rules.Rules.CheckRules(2147483676, "", "32"));
        }

        [Fact]
        public void CounterFunctionModelRetypesTheCountersAndBoundsThePresets()
        {
            string parameters = P(0x0200005A, "0") + P(50661392, "0") + P(50661904, "0")
                + "<Parameter id='50333728' type='std:INT' channel='Input' address='%ID20' variable='count0'/><Parameter id='50334240' type='std:INT' channel='Input'/>";
            Device module = Module("TM5SE1IC02505", parameters);
            var rules = new EditedRules("{67FBCECD-4CB5-4a8b-9366-25077605DB56}", module);

            Assert.False(rules.Rules.CheckRules(50661392, "", "40000"));
            rules.Enter(50661392, "300");
            rules.Choose(0x0200005A, "1");

            Assert.True(rules.Rules.CheckRules(50661392, "", "40000"));
            Assert.Equal("0", Value(module, 50661392));
            Assert.Equal("std:DINT", module.GetConnector(1).HostParameterSet.GetParameter(50333728).BaseType);
            Assert.Equal("std:DINT", module.GetConnector(1).HostParameterSet.GetParameter(50334240).BaseType);
            Assert.Equal("count0", module.GetConnector(1).HostParameterSet.GetParameter(50333728).IoMapping.VariableMappings[0].Variable);
            Assert.Equal("DINT(-2147483648...2147483647)", rules.As<IDeviceParameterFilterStrings>().FilterTypeString(50661904, "", "INT"));
        }

        [Fact]
        public void ReferenceEnableSwitchWritesTheConfigurationPairOfItsDevice()
        {
            Device module = Module("TM5SE1IC02505", P(2147483675, "0") + P(50659848, "0") + P(50659850, "0"));
            var rules = new EditedRules("{67FBCECD-4CB5-4a8b-9366-25077605DB56}", module);

            rules.Choose(2147483675, "1");
            Assert.Equal(new[] { "16", "0" }, new[] { Value(module, 50659848), Value(module, 50659850) });
            rules.Choose(2147483675, "2");
            Assert.Equal(new[] { "16", "16" }, new[] { Value(module, 50659848), Value(module, 50659850) });
        }

        [Fact]
        public void AnalogInputStatusMappingTypeFollowsTheEnabledChannels()
        {
            Device module = Module("TM5SAI4H", P(2147483674, "0") + P(2147483675, "1") + P(2147483699, "1") + P(2147483774, "0")
                + P(2147483849, "1") + P(2147483924, "0") + "<Parameter id='50333745' type='std:BYTE' channel='Input'/>");

            new EditedRules("{39DE9E48-E7CD-4bcb-8903-93FA40CBF173}", module);

            Assert.Equal("localTypes:TM5SAInH.BitfieldStatus01v85", module.GetConnector(1).HostParameterSet.GetParameter(50333745).BaseType);
        }

        [Fact]
        public void AnalogInputUpdateRelabelsTheStatusBitsOfTheEnabledChannels()
        {
            string parameters = P(0x80000033, "1") + P(0x8000007E, "0") + P(0x800000C9, "1") + P(0x80000114, "0")
                + "<Parameter id='0x03000831'><Element id='Bit0' name='Bit0'/></Parameter>";
            XElement description = XElement.Parse(Xml("TM5SAI4H", "3.1.1.3", "Zallanex.Mxxx.Xbus", parameters));
            description.AddFirst(new XElement("String", new XAttribute("table", "localStrings"),
                new XAttribute("id", "TM5SAInH.BitfieldStatus01v85.Bit0"), "Channel 1 below range"));
            Services.DeviceRepository.Install(description);
            int project = Services.ObjectManager.CreateProject();
            Device module = Module("TM5SAI4H", parameters, "3.1.1.2");
            Guid guid = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, module, "AI4H", -1);

            Services.DeviceManager.UpdateDevice(project, guid, Services.DeviceRepository.CreateDevice("TM5SAI4H"));

            Assert.Equal("Channel 1 below range", module.GetConnector(1).HostParameterSet.GetParameter(0x03000831).SubElements[0].VisibleName);
        }
    }
}
