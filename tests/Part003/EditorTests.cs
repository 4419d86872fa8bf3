/*
 * Opens the sample project's editors through EditorHost and checks which editor each device gets
 * and which rows and values the tree table shows. It also checks that edits pass the device rules
 * before reaching parameters and the saved file. Most tests find the window's TreeTableView, look
 * rows up by their first-column label, and read or edit column 2, the value, while column 1 holds
 * the type text. Being in the WinForms collection, these tests run one after another with the
 * collection's other tests, not in parallel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Xunit;
using Zallanex.Automation.OEM.IXMETORDeviceEditor;

namespace Tests.Part003
{
    /// <summary>The editors the example's edit command opens on the sample project.</summary>
    [Collection("WinForms")]
    public class EditorTests
    {
        /// <summary>
        /// Throws when no row has the label, since Row then returns null.
        /// </summary>
        private static string Cell(TreeTableView view, string row, int column)
        {
            return EditorHost.Row(view, row).CellValues[column].ToString();
        }

        /// <summary>
        /// Casts the value cell's brush to a solid one. The tests read LightGray for locked rows
        /// and Black once editable.
        /// </summary>
        private static Color TextColor(TreeTableView view, string row)
        {
            return ((SolidBrush)view.GetCellBrush(EditorHost.Row(view, row), 2)).Color;
        }

        [Fact]
        public void HostOpensTheBestMatchingEditorOfEachDevice()
        {
            IProject project = EditorHost.OpenSample();
            foreach (var expected in new[] { Tuple.Create("Controller", (int?)null, "RunStopEditor"),
                Tuple.Create("Logic controller", (int?)null, "ControllerEditor"), Tuple.Create("TM5 inputs", (int?)1, "ModuleEditor") })
            {
                // Each window's title is expected to end with the editor type's name. No connector
                // is given for the two controllers, and connector 1 for the TM5 module.
                using (Form window = EditorHost.Show(project, expected.Item1, expected.Item2))
                    Assert.EndsWith(expected.Item3, window.Text);
            }
            // Each factory refuses the other's device with -1, so the choice does not come from a
            // tie.
            Assert.Equal(-1, new ControllerFactory().GetMatch(EditorHost.Device(project, "Controller")));
            Assert.Equal(-1, new RunStopFactory().GetMatch(EditorHost.Device(project, "Logic controller")));
        }

        [Fact]
        public void RunStopPageClaimsControllersWhoseIdStartsWith101AInAnyCase()
        {
            RunStopFactory factory = new RunStopFactory();
            // Type 4102 with a lowercase id scores 200. The same id is refused with type 4101 and
            // as a module identification, so the id alone does not decide.
            Assert.Equal(200, factory.GetMatch(new Device(new DeviceIdentification(4102, "101a 0002", "1.0"), new DeviceInfo())));
            Assert.Equal(-1, factory.GetMatch(new Device(new DeviceIdentification(4101, "101A 0002", "1.0"), new DeviceInfo())));
            Assert.Equal(-1, factory.GetMatch(new Device(new ModuleIdentification(4096, "101A 0002", "1.0", "M"), new DeviceInfo())));
        }

        [Fact]
        public void ControllerEditorShowsTheDeviceParametersBySection()
        {
            IProject project = EditorHost.OpenSample();
            using (Form window = EditorHost.Show(project, "Logic controller", null))
            {
                TreeTableView view = EditorHost.Find<TreeTableView>(window);
                // The write-only "Position" is left out; "Timing" nests in "Axes"; the structure's elements follow it.
                Assert.Equal(new[] { "Axes", "Axis", "Timing", "Cycle time", "Simulation", "Encoder", "Resolution", "Inverted" },
                    view.Nodes.Select(n => n.CellValues[0].ToString()).ToArray());
                Assert.Equal("Servo", Cell(view, "Axis", 2));
                Assert.Equal("UDINT(1..20)", Cell(view, "Cycle time", 1));
                Assert.Equal("4", Cell(view, "Cycle time", 2));
                // The selected row's description shows below the tree.
                ListView list = EditorHost.Find<ListView>(view);
                TextBox description = EditorHost.Find<TextBox>(window, "_lblDescription");
                list.Items[3].Selected = true;
                Assert.Equal("Cycle of the motion task", description.Text);
                list.Items[3].Selected = false;
                list.Items[1].Selected = true;
                Assert.Equal("", description.Text);
            }
            // A nested section whose parent holds no parameter of its own still gets the parent's node.
            foreach (long id in new long[] { 2000, 2002, 2004 })
                EditorHost.Device(project, "Logic controller").DeviceParameterSet.RemoveParameter(id);
            using (Form window = EditorHost.Show(project, "Logic controller", null))
                Assert.Equal(new[] { "Axes", "Timing", "Cycle time" }, EditorHost.Find<TreeTableView>(window).Nodes.Select(n => n.CellValues[0].ToString()).ToArray());
        }

        [Fact]
        public void RangesAndChoicesComeFromTheTypeAndTheEnumeration()
        {
            IProject project = EditorHost.OpenSample();
            using (Form window = EditorHost.Show(project, "Logic controller", null))
            {
                TreeTableView view = EditorHost.Find<TreeTableView>(window);
                // The range matches the type text UDINT(1..20): bounds 1 and 20, unsigned.
                Range32CellTreeTableViewCellData range = (Range32CellTreeTableViewCellData)EditorHost.Row(view, "Cycle time").CellValues[2];
                Assert.Equal(new object[] { 1L, 20L, false }, new object[] { range.Min, range.Max, range.Signed });
                FixedChoiceCellTreeTableViewCellData axis = (FixedChoiceCellTreeTableViewCellData)EditorHost.Row(view, "Axis").CellValues[2];
                Assert.Equal(new[] { "Off", "Servo", "Stepper" }, axis.Items.Cast<object>().Select(i => i.ToString()).ToArray());
                // Selection is an index into Items, so 1 is Servo, the value shown for Axis.
                Assert.Equal(1, axis.Selection);
                FixedChoiceCellTreeTableViewCellData simulation = (FixedChoiceCellTreeTableViewCellData)EditorHost.Row(view, "Simulation").CellValues[2];
                Assert.Equal(new[] { "FALSE", "TRUE" }, simulation.Items.Cast<object>().Select(i => i.ToString()).ToArray());
                Assert.Equal(0, simulation.Selection);
                // 21 is one past the maximum and is refused, while 20 is accepted and shown.
                Assert.False(view.EditCell(EditorHost.Row(view, "Cycle time"), 2, "21"));
                Assert.True(view.EditCell(EditorHost.Row(view, "Cycle time"), 2, "20"));
                Assert.Equal("20", Cell(view, "Cycle time", 2));
                // The controller's rules refuse a value past the parameter's limits; the accepted one is saved with the project.
                view.GetModelNode(EditorHost.Row(view, "Cycle time")).SetValue(2, new Range32CellTreeTableViewCellData("25", 0, 1000, false, null));
                project.Save();
                IProject saved = SystemInstances.Engine.Projects.OpenProject(project.Path, null);
                Assert.Equal("20", EditorHost.Device(saved, "Logic controller").DeviceParameterSet.GetParameter(2001).Value);
            }
        }

        [Fact]
        public void ModuleEditorSavesAnEditThroughTheTm5RuleIntoTheProjectFile()
        {
            string path = EditorHost.OpenSample().Path;
            string[] rows = null;
            // The timer ticks on the UI thread while EditCommand.Run is busy, polling every 100 ms
            // for the TM5 inputs window. At the first tick that finds it, the timer stops, records
            // the rows, edits Input filter and closes the window.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form window = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text.StartsWith("TM5 inputs"));
                if (window == null)
                    return;
                timer.Stop();
                TreeTableView view = EditorHost.Find<TreeTableView>(window);
                rows = view.Nodes.Select(n => n.CellValues[0].ToString()).ToArray();
                view.EditCell(EditorHost.Row(view, "Input filter"), 2, "100");
                window.Close();
            };
            timer.Start();
            // Run gets the copy's path, the device and connector 1, and is expected to return 0
            // once the window has closed.
            Assert.Equal(0, Example.EditCommand.Run(new[] { path, "TM5 inputs", "1" }, new System.IO.StringWriter()));
            timer.Dispose();
            // "Delay", the input channel and the diagnostic parameter are not shown.
            Assert.Equal(new[] { "Configuration", "Input filter", "Power", "Sensor consumption slot 1" }, rows);
            IProject saved = SystemInstances.Engine.Projects.OpenProject(path, null);
            // 0x03050012 is the Input filter parameter of connector 1, read from the reopened
            // file.
            Assert.Equal("100", EditorHost.Parameter(saved, "TM5 inputs", 1, 0x03050012).Value);
        }

        [Fact]
        public void RuleRefusesAValueOutsideTheParameterLimits()
        {
            IProject project = EditorHost.OpenSample();
            using (Form window = EditorHost.Show(project, "TM5 inputs", 1))
            {
                TreeTableView view = EditorHost.Find<TreeTableView>(window);
                ITreeTableNode node = view.GetModelNode(EditorHost.Row(view, "Input filter"));
                // 300 fits the cell data's 0..1000 range but not the parameter's limits, so both
                // the parameter and the node keep 10.
                node.SetValue(2, new Range32CellTreeTableViewCellData("300", 0, 1000, false, null));
                Assert.Equal("10", EditorHost.Parameter(project, "TM5 inputs", 1, 0x03050012).Value);
                Assert.Equal("10", node.GetValue(2).ToString());
            }
        }

        [Fact]
        public void RowChangedByTheRuleIsRefreshed()
        {
            IProject project = EditorHost.OpenSample();
            using (Form window = EditorHost.Show(project, "TM5 analog outputs", 1))
            {
                TreeTableView view = EditorHost.Find<TreeTableView>(window);
                // Choosing -10..10 V for channel 0 makes the rule write 256 to Output
                // configuration (50659328), and that row shows it without being edited.
                Assert.True(view.EditCell(EditorHost.Row(view, "Channel 0 type"), 2, "-10..10 V"));
                Assert.Equal("256", Cell(view, "Output configuration", 2));
                Assert.Equal("256", EditorHost.Parameter(project, "TM5 analog outputs", 1, 50659328).Value);
            }
        }

        [Fact]
        public void WatchdogTimeIsGreyAndLockedUntilTheWatchdogIsOn()
        {
            IProject project = EditorHost.OpenSample();
            using (Form window = EditorHost.Show(project, "Fieldbus master", 1))
            {
                TreeTableView view = EditorHost.Find<TreeTableView>(window);
                // The read-only slot is grey and locked for good.
                Assert.Equal(Color.LightGray, TextColor(view, "Slot"));
                Assert.False(view.EditCell(EditorHost.Row(view, "Slot"), 2, "1"));
                Assert.Equal(Color.LightGray, TextColor(view, "Watchdog time"));
                Assert.False(view.EditCell(EditorHost.Row(view, "Watchdog time"), 2, "250"));

                Assert.True(view.EditCell(EditorHost.Row(view, "Watchdog"), 2, "TRUE"));
                // 12 Mbit/s is stored as 12000, as the check on parameter 101 below shows.
                Assert.True(view.EditCell(EditorHost.Row(view, "Baud rate"), 2, "12 Mbit/s"));
                Assert.Equal(Color.Black, TextColor(view, "Watchdog time"));
                Assert.True(view.EditCell(EditorHost.Row(view, "Watchdog time"), 2, "250"));

                Assert.Equal("TRUE", EditorHost.Parameter(project, "Fieldbus master", 1, 3410910201).Value);
                Assert.Equal("12000", EditorHost.Parameter(project, "Fieldbus master", 1, 101).Value);
                Assert.Equal("250", EditorHost.Parameter(project, "Fieldbus master", 1, 3410910202).Value);
            }
        }

        [Fact]
        public void AParameterChangedOutsideThePageIsRefreshedInItsRow()
        {
            IProject project = EditorHost.OpenSample();
            Device device = EditorHost.Device(project, "TM5 inputs");
            DeviceEditorFrame frame = new DeviceEditorFrame(device);
            // The editor is built straight from its factory. The frame and connector id are set
            // before Reload, after which Pages[0] holds the tree read below.
            using (ModuleEditor editor = (ModuleEditor)new ModuleFactory().Create(device, device.GetConnector(1), null))
            {
                editor.ConnectorEditorFrame = frame;
                editor.ConnectorId = 1;
                editor.Reload();
                TreeTableView view = EditorHost.Find<TreeTableView>(editor.Pages[0].Control);
                IParameter filter = device.GetConnector(1).HostParameterSet.GetParameter(0x03050012);
                // The value changes on the device, outside the page, and the frame raises
                // ParameterChanged for it. The row is then expected to show 42.
                filter.Value = "42";
                frame.RaiseParameterChanged(filter, string.Empty);
                Assert.Equal("42", Cell(view, "Input filter", 2));
            }
        }

        [Fact]
        public void RuleCustomButtonIsShownAndClicked()
        {
            IProject project = EditorHost.OpenSample();
            // Connector 2 gets a custom item naming ButtonRules by GUID, so its editor is expected
            // to offer that rule set's button.
            Connector connector = EditorHost.Device(project, "Controller").AddConnector(2, "Test", ConnectorRole.Child);
            connector.CustomItems.Add(new CustomItem("ZallanexEditor", "<ZallanexEditor>" + ButtonRules.Guid + "</ZallanexEditor>"));
            using (Form window = EditorHost.Show(project, "Controller", 2))
            {
                Button button = EditorHost.Find<Button>(window, "_customButton");
                Assert.True(button.Visible);
                Assert.Equal("Scan", button.Text);
                // Clicks is static and shared, so the count is taken before clicking rather than
                // assumed to be zero.
                int clicks = ButtonRules.Clicks;
                button.PerformClick();
                Assert.Equal(clicks + 1, ButtonRules.Clicks);
            }
        }
    }
}
