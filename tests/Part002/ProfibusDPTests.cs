/*
 * Checks the fieldbus master's editing rules and the slot it ends up with when plugged, updated or
 * refused. Every test builds the master from the Master type id and MasterParameters, which
 * carries ids 101, 1879048193, 3410910201 and 3410910202. The tests read 1879048193 as the slot
 * and toggle 3410910201 to decide whether 3410910202 may be edited. The plugging tests create
 * projects through Services, then read the slot back from the Device object they plugged.
 */
using System;
using System.IO;
using System.Xml.Linq;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Example;
using Tests.Support;
using Xunit;
using static Tests.Support.StandInModules;

namespace Tests.Part002
{
    /// <summary>The fieldbus master's rules, and the branches they rest on.</summary>
    public class ProfibusDPTests
    {
        private const string Pci = "Zallanex.Mxxx.PCI";
        private const string Master = "101a 0034";
        /// <summary>
        /// The slot 1879048193 starts at "0" and alone has read access. Tests vary it by replacing
        /// that quoted value text.
        /// </summary>
        private static readonly string MasterParameters = P(101, "1500") + P(1879048193, "0", "access='Read'")
            + P(3410910201, "True") + P(3410910202, "100");

        private static string Sample
        {
            // Climbs four directories from the test binaries to the example folder's sample
            // project.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "example", "sample.project.xml"); }
        }

        [Fact]
        public void WatchdogTimeIsEditableOnlyWhileTheWatchdogIsOn()
        {
            Device master = Module(Master, MasterParameters, "1.0.0.0", Pci);
            var rules = new EditedRules("{B903047F-E1CF-4d96-8BB7-FCD37F7D0A94}", master);

            rules.Rules.SaveValue(3410910201, "", "False");
            Assert.False(rules.Rules.IsEnabled(3410910202, ""));
            rules.Rules.SaveValue(3410910201, "", "True");
            Assert.True(rules.Rules.IsEnabled(3410910202, ""));
            // The test expects the value chosen for 101 to be readable from master itself right
            // afterwards.
            rules.Choose(101, "500");
            Assert.Equal("500", Value(master, 101));
        }

        [Fact]
        public void ASecondMasterUnderOneParentIsRefused()
        {
            var output = new StringWriter();

            // Plugging another master under the sample's PLC is expected to give exit code 1 and a
            // "Refused" message.
            Assert.Equal(1, PlugCommand.Run(new[] { Sample, "PLC", Master }, output));
            Assert.Contains("Refused", output.ToString());
        }

        [Fact]
        public void ThePluggedMasterGetsTheSlotOfItsPlace()
        {
            ServiceLoader.Start();
            int project = Services.ObjectManager.CreateProject();
            Guid plc = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, Module("PLC", "", "1.0.0.0", Pci), "PLC", -1);
            Guid plc2 = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, Module("PLC", "", "1.0.0.0", Pci), "PLC2", -1);
            Services.ObjectManager.AddObject(project, plc2, Guid.Empty, Module("TM5C12D8T", ""), "DI_DO", -1);
            // first starts with slot 7 under a PLC with no children, and second with slot 0 under
            // plc2, which already holds DI_DO. After plugging they are expected to read 0 and 1,
            // their places under each parent.
            Device first = Module(Master, MasterParameters.Replace("'0'", "'7'"), "1.0.0.0", Pci);
            Device second = Module(Master, MasterParameters, "1.0.0.0", Pci);

            Services.DeviceManager.PlugDevice(project, plc, first, "DP1");
            Services.DeviceManager.PlugDevice(project, plc2, second, "DP2");

            Assert.Equal("0", Value(first, 1879048193));
            Assert.Equal("1", Value(second, 1879048193));
        }

        [Fact]
        public void TheSlotIsKeptAcrossADeviceUpdate()
        {
            Services.DeviceRepository.Install(XElement.Parse(Xml(Master, "1.0.1.0", Pci, MasterParameters)));
            int project = Services.ObjectManager.CreateProject();
            Device master = Module(Master, MasterParameters.Replace("value='0'", "value='1'"), "1.0.0.0", Pci);
            Guid guid = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, master, "DP", -1);

            Services.DeviceManager.UpdateDevice(project, guid, Services.DeviceRepository.CreateDevice(Master));

            Assert.Equal("1.0.1.0", master.DeviceIdentification.Version);
            Assert.Equal("1", Value(master, 1879048193));
        }

        [Fact]
        public void AMasterBeyondTheSecondPlaceKeepsItsSlot()
        {
            ServiceLoader.Start();
            int project = Services.ObjectManager.CreateProject();
            Guid plc = Services.ObjectManager.AddObject(project, Guid.Empty, Guid.Empty, Module("PLC", "", "1.0.0.0", Pci), "PLC", -1);
            Services.ObjectManager.AddObject(project, plc, Guid.Empty, Module("TM5C12D8T", ""), "A", -1);
            Services.ObjectManager.AddObject(project, plc, Guid.Empty, Module("TM5C12D8T", ""), "B", -1);
            // With A and B already under plc, the master takes the third place. Its slot 5 is
            // expected to survive, unlike in the first two places.
            Device master = Module(Master, MasterParameters.Replace("value='0'", "value='5'"), "1.0.0.0", Pci);

            Services.DeviceManager.PlugDevice(project, plc, master, "DP");

            Assert.Equal("5", Value(master, 1879048193));
        }
    }
}
