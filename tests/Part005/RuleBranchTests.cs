/*
 * Covers the checks and side effects the module rules share. These are bounds on entered numbers,
 * node numbers unique among modules under one PLC, mapping entries added and removed by on/off
 * choices, and channel choices written into bits of configuration words. Most tests wrap a module
 * in EditedRules for one rule GUID, then call CheckRules or IsEnabled on rules.Rules, or Choose
 * and Enter to change a value. Several tests loop over a case table so that one body checks the
 * same behaviour for many rule classes, tagging each assertion with the case's name.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Tests.Support;
using Xunit;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using static Tests.Support.StandInModules;

namespace Tests.Part005
{
    /// <summary>The rules, branches and error paths the module rules rest on.</summary>
    public class RuleBranchTests
    {
        /// <summary>
        /// The rule GUID used by the slot and node-number tests.
        /// </summary>
        private const string Generic = "{C070CE14-256D-4cde-9326-CE8E084A25E0}";

        [Fact]
        public void SlotValuesAreCheckedAgainstTheirBounds()
        {
            var rules = new EditedRules(Generic, Module("TM5SDI4D", P(0x90000003, "100", "min='0' max='500'") + P(0x90000200, "0", "min='0' max='500'")));

            // 500 is the maximum and passes; 501 fails for both slot parameters.
            Assert.True(rules.Rules.CheckRules(0x90000003, "", EditedRules.Number("500")));
            Assert.False(rules.Rules.CheckRules(0x90000003, "", EditedRules.Number("501")));
            Assert.False(rules.Rules.CheckRules(0x90000200, "", EditedRules.Number("501")));
        }

        [Fact]
        public void NodeNumbersAreUniqueOnTheBusAndFollowTheBusModule()
        {
            // Both modules get the same parameters; Replace changes only the node number, the one
            // value written as '0', to 4 for the neighbour and to 2 for the module under test.
            string parameters = P(0x90000000, "1") + P(0x02FF0001, "0", "min='0' max='250'");
            int project = Services.ObjectManager.CreateProject();
            Guid plc = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, Module("PLC", ""), "PLC", -1);
            Device neighbour = Module("TM5SDI4D", parameters.Replace("value='0'", "value='4'"));
            Device module = Module("TM5SDI4D", parameters.Replace("value='0'", "value='2'"));
            // Both modules are placed under the same PLC object, which makes them neighbours on
            // one bus.
            Services.ObjectManager.AddObject(project, plc, Guid.Empty, neighbour, "A", -1);
            Services.ObjectManager.AddObject(project, plc, Guid.Empty, module, "B", -1);
            var rules = new EditedRules(Generic, module);

            // 4 is the neighbour's node number and 251 exceeds the maximum of 250; 5 is free and
            // in range.
            Assert.False(rules.Rules.CheckRules(0x02FF0001, "", EditedRules.Number("4")));
            Assert.False(rules.Rules.CheckRules(0x02FF0001, "", EditedRules.Number("251")));
            Assert.True(rules.Rules.CheckRules(0x02FF0001, "", EditedRules.Number("5")));
            Assert.True(rules.Rules.IsEnabled(0x02FF0001, ""));

            // Choosing 0 for the bus setting resets the node number to 0, lists it as modified and
            // disables it.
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

            // Each state is chosen twice in a row; the repeat must neither fail nor add a second
            // entry.
            rules.Choose(0x8000001B, "1");
            rules.Choose(0x8000001B, "0");
            rules.Choose(0x8000001B, "0");
            Assert.Null(Value(module, 0x03020002));
            rules.Choose(0x8000001B, "1");
            rules.Choose(0x8000001B, "1");
            // After two on-choices exactly one 0x03020002 entry exists, and channel 1's entry is
            // still present.
            Assert.Single(module.GetConnector(1).HostParameterSet.Cast<IParameter>(), p => p.Id == 0x03020002);
            Assert.NotNull(Value(module, 0x03020001));
        }

        [Fact]
        public void AnEnumerationWithOneValueIsDisabled()
        {
            // The first parameter offers one enumeration value, the second offers two.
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

            // Data length 24 may not rise to 26 over bit length 25, the bit length may not fall to
            // 23 under data length 24, and 32 is the largest bit length accepted.
            Assert.False(rules.Rules.CheckRules(2147483677, "", "26"));
            Assert.False(rules.Rules.CheckRules(2147483676, "", "23"));
            Assert.False(rules.Rules.CheckRules(2147483676, "", "33"));
            Assert.True(rules.Rules.CheckRules(2147483676, "", "32"));
        }

        [Fact]
        public void CounterFunctionModelRetypesTheCountersAndBoundsThePresets()
        {
            // Two counter inputs typed INT, the first mapped to count0, alongside the function
            // model choice and two preset parameters.
            string parameters = P(0x0200005A, "0") + P(50661392, "0") + P(50661904, "0")
                + "<Parameter id='50333728' type='std:INT' channel='Input' address='%ID20' variable='count0'/><Parameter id='50334240' type='std:INT' channel='Input'/>";
            Device module = Module("TM5SE1IC02505", parameters);
            var rules = new EditedRules("{67FBCECD-4CB5-4a8b-9366-25077605DB56}", module);

            // 40000 is rejected while the function model is 0.
            Assert.False(rules.Rules.CheckRules(50661392, "", "40000"));
            rules.Enter(50661392, "300");
            // Function model 1 widens the preset bound to accept 40000, resets the entered 300 to
            // 0 and retypes both counters to DINT while keeping count0's mapping.
            rules.Choose(0x0200005A, "1");

            Assert.True(rules.Rules.CheckRules(50661392, "", "40000"));
            Assert.Equal("0", Value(module, 50661392));
            Assert.Equal("std:DINT", module.GetConnector(1).HostParameterSet.GetParameter(50333728).BaseType);
            Assert.Equal("std:DINT", module.GetConnector(1).HostParameterSet.GetParameter(50334240).BaseType);
            Assert.Equal("count0", module.GetConnector(1).HostParameterSet.GetParameter(50333728).IoMapping.VariableMappings[0].Variable);
            // The filter string for the second preset shows the DINT range instead of the INT type
            // passed in.
            Assert.Equal("DINT(-2147483648...2147483647)", rules.As<IDeviceParameterFilterStrings>().FilterTypeString(50661904, "", "INT"));
        }

        [Fact]
        public void ReferenceEnableSwitchWritesTheConfigurationPairOfItsDevice()
        {
            Device module = Module("TM5SE1IC02505", P(2147483675, "0") + P(50659848, "0") + P(50659850, "0"));
            var rules = new EditedRules("{67FBCECD-4CB5-4a8b-9366-25077605DB56}", module);

            rules.Choose(2147483675, "1");
            // Choice 1 writes 16 to the first configuration parameter only; choice 2 writes it to
            // both.
            Assert.Equal(new[] { "16", "0" }, new[] { Value(module, 50659848), Value(module, 50659850) });
            rules.Choose(2147483675, "2");
            Assert.Equal(new[] { "16", "16" }, new[] { Value(module, 50659848), Value(module, 50659850) });
        }

        [Fact]
        public void AnalogInputStatusMappingTypeFollowsTheEnabledChannels()
        {
            Device module = Module("TM5SAI4H", P(2147483674, "0") + P(2147483675, "1") + P(2147483699, "1") + P(2147483774, "0")
                + P(2147483849, "1") + P(2147483924, "0") + "<Parameter id='50333745' type='std:BYTE' channel='Input'/>");

            // Creating the rules alone sets the status entry's type; no choice is made.
            new EditedRules("{39DE9E48-E7CD-4bcb-8903-93FA40CBF173}", module);

            Assert.Equal("localTypes:TM5SAInH.BitfieldStatus01v85", module.GetConnector(1).HostParameterSet.GetParameter(50333745).BaseType);
            // the status 0 choice off leaves the status 1 entry of the plugged module mapped
            ((IDeviceIOMapping)ComponentManager.Singleton.CreateInstance(new Guid("{9BEE79D2-307D-4e3b-8251-02CCF22DE5F2}"))).SetInitialState(module, 1);
            Assert.NotNull(module.GetConnector(1).HostParameterSet.GetParameter(50333745));
        }

        [Fact]
        public void BusAndSupplyModulesLoadedWithTheirStatusInputsOffDropTheirMappingEntry()
        {
            // the bus module (TM5SBE) and the power supply module (TM5SPS): the first choice off, the second on
            foreach (string mapper in new[] { "{30D950F6-7AC6-4263-AA29-F4C53DA7838D}", "{35802AC6-AC85-4e53-8F07-C4AC7FC7E115}" })
            {
                // Both passes build the same module; only the mapping class created from the GUID
                // changes.
                Device module = Module("TM5", P(2147483674, "0") + P(2147483675, "1")
                    + string.Concat(new[] { 50462721, 50462723 }.Select(id => $"<Parameter id='{id}' type='std:BYTE' channel='Input'/>")));

                ((IDeviceIOMapping)ComponentManager.Singleton.CreateInstance(new Guid(mapper))).SetInitialState(module, 1);

                Assert.Null(module.GetConnector(1).HostParameterSet.GetParameter(50462721));
                Assert.NotNull(module.GetConnector(1).HostParameterSet.GetParameter(50462723));
            }
        }

        [Fact]
        public void AnalogInputChannelTurnedOffClearsOnlyItsOwnMinMaxFlags()
        {
            // the other channels' and status choices, then channel 1's configuration word and settings
            long[] settings = { 2147483674, 2147483675, 2147483774, 2147483849, 2147483924,
                50659585, 50659587, 50659590, 2147483731, 50659594, 50659598, 50659604, 50659612, 2147483724, 2147483725, 2147483726 };
            // Only channel 1's choice starts on; every other listed setting is 0, and both words
            // start at 240.
            Device module = Module("TM5SAI4H", P(2147483699, "1") + string.Concat(settings.Select(id => P(id, "0")))
                + P(50659461, "240") + P(50659463, "240"));
            var rules = new EditedRules("{39DE9E48-E7CD-4bcb-8903-93FA40CBF173}", module);

            rules.Choose(2147483699, "0");

            // 240 loses bit 4 (16) and becomes 224 in both words; the other set bits remain.
            Assert.Equal(new[] { "224", "224" }, new[] { Value(module, 50659461), Value(module, 50659463) });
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
            // The module starts one version older, so UpdateDevice moves it to the installed
            // description.
            Device module = Module("TM5SAI4H", parameters, "3.1.1.2");
            Guid guid = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, module, "AI4H", -1);

            Services.DeviceManager.UpdateDevice(project, guid, Services.DeviceRepository.CreateDevice("TM5SAI4H"));

            Assert.Equal("Channel 1 below range", module.GetConnector(1).HostParameterSet.GetParameter(0x03000831).SubElements[0].VisibleName);
        }
        [Fact]
        public void OnOffChoicesAddAndRemoveTheirMappingEntries()
        {
            // Each case gives a rule prefix, the rule's GUID, the on/off choice and the mapping
            // entries that choice governs.
            var cases = new (string Rule, string Guid, long Choice, long[] Entries)[]
            {
                ("SBE", "{A5DCE1CD-43B9-4594-A58E-572A294B459D}", 0x8000001A, new[] { 0x03020001L }),
                ("SBE", "{A5DCE1CD-43B9-4594-A58E-572A294B459D}", 0x8000001B, new[] { 0x03020002L, 0x03020003L }),
                ("SPDGnDnF", "{A65F5395-9723-4673-98AD-430320D710EC}", 0x8000001A, new[] { 0x03020002L }),
                ("SPS1P", "{8DB3976A-E091-48fd-AAE2-19EA77C351A9}", 0x80000000, new[] { 0x03020000L }),
                ("SPS", "{F012F5A1-5CF8-4a22-9226-C89D4FA5AFD6}", 0x8000001A, new[] { 0x03020001L }),
                ("SPS", "{F012F5A1-5CF8-4a22-9226-C89D4FA5AFD6}", 0x8000001B, new[] { 0x03020003L }),
                ("SEHSC1", "{1BDD5C4B-1D41-49ac-8DDB-CF8EB7B19DE1}", 0x8000001A, new[] { 0x03000014L, 0x0300001CL, 0x03000024L, 0x03000037L }),
                ("SEHSC1", "{1BDD5C4B-1D41-49ac-8DDB-CF8EB7B19DE1}", 0x8000001B, new[] { 0x0300002FL }),
                ("SDM12DT", "{40A08076-1EA1-4d75-B752-0BF5F723B5F1}", 0x8000001A, new[] { 0x03020002L }),
            };
            foreach (var c in cases)
            {
                // The module name joins the rule prefix and the choice's hex id, so each case gets
                // its own description.
                string name = c.Rule + c.Choice.ToString("X");
                string parameters = P(c.Choice, "1") + string.Concat(c.Entries.Select(id => P(id, "0", "channel='Input'")));
                Describe(name, parameters);
                Device module = Module(name, parameters);
                var rules = new EditedRules(c.Guid, module);

                // Off removes every listed entry; on brings all of them back.
                rules.Choose(c.Choice, "0");
                Assert.True(c.Entries.All(id => Value(module, id) == null), name + " off");
                rules.Choose(c.Choice, "1");
                Assert.True(c.Entries.All(id => Value(module, id) != null), name + " on");
            }
        }

        [Fact]
        public void ChannelChoicesLandInTheirBitsOfTheConfigurationWord()
        {
            // Each word starts with its 16 bits set: the expected word shows the bits the choice wrote.
            var cases = new (string Rule, string Guid, long Choice, string Value, long Word, int Expected)[]
            {
                ("SAInPH", "{CC952076-66FE-46eb-AC74-FC48F6380000}", 0x8000004C, "2", 0x03050012, 0xFF5F),   // channel 1 sensor type: 5 in bits 4-7
                ("SAInTH", "{5BC858FD-46CA-4f31-9F71-27D2015EDB3A}", 0x8000001C, "4", 0x0305001A, 0xFFF6),   // channel configuration: 6 in bits 0-3
                ("SAInTH", "{5BC858FD-46CA-4f31-9F71-27D2015EDB3A}", 0x80000020, "0", 0x0305001B, 0xFFF7),   // channel 3 off: bit 3
                ("SAInL", "{95CCD860-E4BE-4454-ABB5-856551285795}", 2147483749, "1", 50659346, 0xFFBF),     // channel 2 type: bit 2 set, bit 6 clear
                ("SDI2DF", "{E105F603-1D14-41f9-8E6D-7059559139F3}", 0x80000034, "4", 0x03050014, 0xFFF1),  // counter 0 frequency: 1 in bits 0-3
                ("TM5SMM6D2L", "{87C6E1B4-BDEA-4256-B3D5-A710BE5BD7C5}", 2147483774, "1", 50659352, 0xFFFD), // analog input type: 01 in bits 0-1
            };
            foreach (var c in cases)
            {
                // The choice starts at 0 and the word at 65535, with all 16 bits set.
                Device module = Module(c.Rule, P(c.Choice, "0") + P(c.Word, "65535"));
                var rules = new EditedRules(c.Guid, module);

                rules.Choose(c.Choice, c.Value);

                // The rule name is prefixed on both sides so that a failure shows which case it
                // was; Expected is compared in decimal.
                Assert.Equal(c.Rule + " " + c.Expected, c.Rule + " " + Value(module, c.Word));
                Assert.Contains(c.Word, rules.Modified);
            }
        }

        [Fact]
        public void InputFiltersAreCheckedAgainstTheirBounds()
        {
            var cases = new (string Rule, string Guid, long Filter)[]
            {
                ("SDInx", "{87811D12-A31D-4a26-9B19-9288DF089D27}", 0x03050012),
                ("SDM12DT", "{40A08076-1EA1-4d75-B752-0BF5F723B5F1}", 0x03050012),
                ("TM5C12D8T", "{AC35C906-A384-49ec-B1BA-FACD67506DB6}", 0x03050052),
                ("TM5C24D18T", "{FC4FCF86-1DD5-44d9-9CE1-87195EE7ABD5}", 0x03050032),
                ("TM5C24D12R", "{CE7BA32C-79CD-4f50-9CE4-606803D5A8B4}", 0x03050032),
                ("TM5C12D6T6L", "{E9B2ADD9-F773-4490-9596-D5814F747BE7}", 0x03050032),
            };
            foreach (var c in cases)
            {
                // Each filter runs from 1 to 250 and starts at 5.
                var rules = new EditedRules(c.Guid, Module(c.Rule, P(c.Filter, "5", "min='1' max='250'")));

                // 0 and 251 fall outside the range; 1 and 250 are the edges and pass.
                var results = new[] { "0", "1", "250", "251" }.Select(v => rules.Rules.CheckRules(c.Filter, "", EditedRules.Number(v)));
                Assert.Equal(c.Rule + " False True True False", c.Rule + " " + string.Join(" ", results));
                Assert.False(rules.Rules.CheckRules(c.Filter, "", "5"), c.Rule + ": a value that is no number cell");
            }
        }

        [Fact]
        public void CompactIoStatusSelectorsAddAndRemoveTheirMappingEntriesAndRowsKeepTheirOrder()
        {
            // TM5C24D18T takes any choice but "0" as on, the others only "1".
            var cases = new (string Rule, string Guid, long Selector, long Entry, bool TwoIsOn)[]
            {
                ("TM5C12D8T", "{AC35C906-A384-49ec-B1BA-FACD67506DB6}", 0x80000065, 0x0300007E, false),
                ("TM5C12D8T", "{AC35C906-A384-49ec-B1BA-FACD67506DB6}", 0x8000007E, 0x0300009E, false),
                ("TM5C24D18T", "{FC4FCF86-1DD5-44d9-9CE1-87195EE7ABD5}", 0x8000004C, 0x0300005E, true),
                ("TM5C24D18T", "{FC4FCF86-1DD5-44d9-9CE1-87195EE7ABD5}", 0x80000065, 0x0300007E, true),
                ("TM5C24D18T", "{FC4FCF86-1DD5-44d9-9CE1-87195EE7ABD5}", 0x8000007E, 0x0300009E, true),
                ("TM5C12D6T6L", "{E9B2ADD9-F773-4490-9596-D5814F747BE7}", 2147483724, 0x0300005E, false),
            };
            foreach (var c in cases)
            {
                string name = c.Rule + c.Selector.ToString("X");
                // 0x03050012 and 0x90000101 are extra parameters that must come before the
                // selector in the sorted list; the mapping entry itself is left out of that list.
                string parameters = P(c.Selector, "1") + P(c.Entry, "0", "channel='Input'") + P(0x03050012, "0") + P(0x90000101, "0");
                Describe(name, parameters);
                Device module = Module(name, parameters);
                var rules = new EditedRules(c.Guid, module);

                rules.Choose(c.Selector, "0");
                Assert.True(Value(module, c.Entry) == null, name + " 0");
                rules.Choose(c.Selector, "1");
                Assert.True(Value(module, c.Entry) != null, name + " 1");
                // Choice 2 turns the entry on only for the rule whose TwoIsOn is true.
                rules.Choose(c.Selector, "2");
                Assert.True(c.TwoIsOn == (Value(module, c.Entry) != null), name + " 2");
                Assert.Equal(new long[] { 0x03050012, 0x90000101, c.Selector },
                    rules.As<IDeviceParameterSetSorting>().FilterParameters(module.GetConnector(1).HostParameterSet).Select(p => p.Id));
            }
        }

        [Fact]
        public void CompactIoConfigurationWordsAreTheSumsOfTheirPartsAndTheLimitsStayApart()
        {
            // The two limits start at 10 and 20; the part values are hexadecimal literals that sum
            // into the configuration words 50659440 and 50659442.
            Device module = Module("TM5C12D6T6L", P(50659444, "10", "min='0'") + P(50659446, "20", "max='100'") + P(50659440, "0")
                + P(2147483749, "16#10") + P(2147483750, "16#02") + P(2147483753, "16#01") + P(2147483754, "16#02")
                + P(2147483755, "16#04") + P(2147483756, "16#08") + P(50659442, "0"));
            var rules = new EditedRules("{E9B2ADD9-F773-4490-9596-D5814F747BE7}", module);

            // The lower limit must stay below the upper one (19 passes, 20 fails) and the upper
            // limit above the lower one (11 passes, 10 fails).
            Assert.Equal(new[] { true, false, true, false }, new[] { (50659444, "19"), (50659444, "20"), (50659446, "11"), (50659446, "10") }
                .Select(e => rules.Rules.CheckRules(e.Item1, "", EditedRules.Number(e.Item2))));
            rules.Choose(2147483756, "16#80");
            // 16#01 + 16#02 + 16#04 + 16#80 = 1 + 2 + 4 + 128 = 135.
            Assert.Equal("135", Value(module, 50659442));
            rules.Choose(2147483750, "16#04");
            // 16#10 + 16#04 = 16 + 4 = 20.
            Assert.Equal("20", Value(module, 50659440));
            rules.Choose(2147483749, "16#00");
            // Choosing 16#00 for 2147483749 resets 2147483750 to 16#00, sets the word to 0 and
            // disables 2147483750.
            Assert.Equal(new[] { "16#00", "0" }, new[] { Value(module, 2147483750), Value(module, 50659440) });
            Assert.False(rules.Rules.IsEnabled(2147483750, ""));
        }
    }
}
