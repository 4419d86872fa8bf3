/*
 * Tests the motion variable editor page and the PLC options page by opening a sample project and
 * showing the editor window for a named object. Each test finds controls by type and name, drives
 * them as a user would, and then checks the values stored in the project rather than what the
 * controls display. Modal dialogs that a control change raises are answered from a WinForms Timer,
 * which is started before the triggering action and disposed after that action returns. The
 * Collection attribute places these tests in one xUnit collection, so they run one after another
 * and never share the UI thread concurrently.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using MxxxCommon;
using Xunit;
using Zallanex.Automation.OEM.IXMETORDeviceEditor;

namespace Tests.Part003
{
    /// <summary>The motion variable page, its printing, and the PLC options page.</summary>
    [Collection("WinForms")]
    public class PageTests
    {
        /// <summary>
        /// Reads the hardware object under "Counters" from the object manager on each call, so a
        /// check made after validation sees what the page saved. Index 0 is the variable on the
        /// first tab, "Counter 0".
        /// </summary>
        private static HardwareVariable Counter(IProject project, int index)
        {
            Guid guid = SystemInstances.ObjectMgr.GetAllObjects(project.Handle, "Counters")[0];
            return ((HardwareObject)SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid).Object).Variables[index];
        }

        [Fact]
        public void MotionPageChecksTheVariableNameBeforeSavingIt()
        {
            IProject project = EditorHost.OpenSample();
            using (Form window = EditorHost.Show(project, "Counters", null))
            {
                // The page shows one tab per counter variable, in order.
                Assert.Equal(new[] { "Counter 0", "Counter 1" }, EditorHost.Find<TabControl>(window).TabPages.Cast<TabPage>().Select(t => t.Text).ToArray());
                TextBox name = EditorHost.Find<TextBox>(window, "textBoxVariable");
                Assert.Equal("count0", name.Text);
                // Each rejected name is one case: a leading digit, a hyphen and a doubled
                // underscore. After validation the box reverts to the last accepted name, and the
                // stored value does not change.
                foreach (string refused in new[] { "1Axis", "Axis-1", "A__B" })
                {
                    name.Text = refused;
                    // ValidateChildren raises the Validating events that a focus change would
                    // raise, and that is where the page checks and saves the name.
                    window.ValidateChildren();
                    Assert.Equal("count0", name.Text);
                }
                // The stored parameter wraps the name in single quotes, so count0 is stored as
                // 'count0' and Axis_2 as 'Axis_2'.
                Assert.Equal("'count0'", Counter(project, 0).NameParameter.Value);
                name.Text = "Axis_2";
                window.ValidateChildren();
                Assert.Equal("'Axis_2'", Counter(project, 0).NameParameter.Value);
            }
        }

        [Fact]
        public void MotionPageLocksWhenTheNameCannotBeRead()
        {
            IProject project = EditorHost.OpenSample();
            // Clearing the parameter before the editor opens leaves the page unable to read a
            // name.
            Counter(project, 0).NameParameter = null;
            MessageService messages = (MessageService)SystemInstances.Engine.MessageService;
            // The count is taken before the window opens, so the assertion below expects exactly
            // one error reported while the page loads.
            int errors = messages.Errors.Count;
            using (Form window = EditorHost.Show(project, "Counters", null))
            {
                MotionEditorPage page = EditorHost.Find<MotionEditorPage>(window);
                Assert.Equal(errors + 1, messages.Errors.Count);
                Assert.False(EditorHost.Find<TextBox>(page, "textBoxVariable").Enabled);
                TreeTableView view = EditorHost.Find<TreeTableView>(page);
                // Column 2 must be read-only in every row, so no value can be edited on the locked
                // page.
                Assert.All(view.Nodes, n => Assert.False(view.GetModelNode(n).IsEditable(2)));
            }
        }

        [Fact]
        public void PrintingListsEachGroupBeforeItsElements()
        {
            IProject project = EditorHost.OpenSample();
            using (Form window = EditorHost.Show(project, "Counters", null))
            {
                MotionEditorPage page = EditorHost.Find<MotionEditorPage>(window);
                // The cast exposes the text lines the painter renders: group headers, with each
                // element indented four spaces below its group.
                var printer = (Zallanex.Automation.OEM.IXMETORDeviceEditor.MXXXPrint.Printer)page.CreatePrintPainter(0, 0);
                // The counter rules put the limits before the mode.
                Assert.Equal(new[] { "Limits", "    Min = 0", "    Max = 100 mm", "Mode", "    Mode = 1" }, printer.Lines.ToArray());
                EditorHost.Find<Button>(window, "print").PerformClick();
                // Printing writes an image named from the project path without its extension, the
                // tab text and the page number, so Sample.project yields "Sample - Counter 0 -
                // 1.png" beside it.
                Assert.True(File.Exists(Path.ChangeExtension(project.Path, null) + " - Counter 0 - 1.png"));
            }
        }

        private static Form OpenPlcOptions(IProject project)
        {
            return EditorHost.Show(project, "Controller", null);
        }

        [Fact]
        public void PlcOptionsPageSavesEachChange()
        {
            IProject project = EditorHost.OpenSample();
            Device device = EditorHost.Device(project, "Controller");
            using (Form window = OpenPlcOptions(project))
            {
                ComboBox busCycle = EditorHost.Find<ComboBox>(window, "_cbBusCycle");
                // The list starts with the unspecified entry and is followed by the tasks; MAST is
                // the stored selection.
                Assert.Equal(new[] { "<unspecified>", "FAST", "MAST" }, busCycle.Items.Cast<object>().Select(i => i.ToString()).ToArray());
                Assert.Equal("MAST", busCycle.Text);
                Assert.Equal("Application", EditorHost.Find<ComboBox>(window, "_comboIoApp").Text);

                EditorHost.Find<CheckBox>(window, "_ckbUpdateIO").Checked = true;
                busCycle.SelectedIndex = 1;
                EditorHost.Find<ComboBox>(window, "_comboStopBehaviour").SelectedIndex = 1;
                EditorHost.Find<ComboBox>(window, "comboBoxRunStop").SelectedValue = "1";

                // Each control change is written to the device at once, with no separate save
                // step, so these assertions read the device directly.
                Assert.True(device.DriverInfo.UpdateIOsInStop);
                Assert.Equal("FAST", device.DriverInfo.BusCycleTask);
                // Choosing FAST stores that task's guid as well as its name.
                Assert.Equal(new Guid("{5A000000-0000-0000-0000-000000000006}"), device.DriverInfo.BusCycleTaskGuid);
                Assert.Equal(StopResetBehaviour.KeepBusRunning, device.DriverInfo.StopResetBehaviourSetting);
                // Parameter 1000 receives the run/stop value picked through SelectedValue "1".
                Assert.Equal("1", device.DeviceParameterSet.GetParameter(1000).Value);
                Assert.True(Services.LanguageModelManager.HasLanguageModel(new Guid("{5A000000-0000-0000-0000-000000000004}")));

                // The user program is picked in the input assistant.
                EditorHost.Find<ComboBox>(window, "_comboStopBehaviour").SelectedIndex = 2;
                // PerformClick blocks inside the modal dialog's message loop, and the Tick handler
                // runs within that loop. Setting DialogResult closes the dialog, which lets the
                // click return. The timer is stopped first so that a later tick cannot act on the
                // closing form.
                Timer timer = new Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text.StartsWith("Input Assistant"));
                    if (dialog != null)
                    {
                        timer.Stop();
                        EditorHost.Find<TextBox>(dialog).Text = "Application.StopPrg";
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                EditorHost.Find<Button>(window, "_btSelectUserProgram").PerformClick();
                // Disposed after the click returns, whether or not the dialog appeared.
                timer.Dispose();
                Assert.Equal(StopResetBehaviour.UserProgram, device.DriverInfo.StopResetBehaviourSetting);
                Assert.Equal("Application.StopPrg", device.DriverInfo.StopResetBehaviourUserProgram);

                // Without an I/O application only the unspecified bus cycle task is left.
                ComboBox ioApplication = EditorHost.Find<ComboBox>(window, "_comboIoApp");
                // Index 0 clears the I/O application.
                ioApplication.SelectedIndex = 0;
                Assert.Equal(Guid.Empty, device.DriverInfo.IoApplication);
                Assert.Equal(new[] { "<unspecified>" }, busCycle.Items.Cast<object>().Select(i => i.ToString()).ToArray());
            }
        }

        [Fact]
        public void PlcOptionsPageSavesAControllerWithoutRunStopInput()
        {
            IProject project = EditorHost.OpenSample();
            // The run/stop parameter is removed before the window opens, so the page is built for
            // a controller without it.
            EditorHost.Device(project, "Controller").DeviceParameterSet.RemoveParameter(1000);
            Guid tasks = new Guid("{5A000000-0000-0000-0000-000000000004}");
            using (Form window = OpenPlcOptions(project))
            {
                // The language model is removed after the page is open; the next change must
                // create it again.
                Services.LanguageModelManager.RemoveLanguageModelOfObject(project.Handle, tasks);
                EditorHost.Find<CheckBox>(window, "_ckbUpdateIO").Checked = true;
                Assert.True(Services.LanguageModelManager.HasLanguageModel(tasks));
            }
        }

        [Fact]
        public void RunStopValueTwoIsKeptOnlyWhenConfirmed()
        {
            IProject project = EditorHost.OpenSample();
            Device device = EditorHost.Device(project, "Controller");
            using (Form window = OpenPlcOptions(project))
            {
                ComboBox runStop = EditorHost.Find<ComboBox>(window, "comboBoxRunStop");
                // A stored value other than the list's first entry is kept on Cancel.
                runStop.SelectedValue = "1";
                // Cancel runs before OK because the Cancel case expects the earlier "1" to remain;
                // reversed, OK would already have stored "2".
                foreach (DialogResult answer in new[] { DialogResult.Cancel, DialogResult.OK })
                {
                    Timer timer = new Timer { Interval = 100 };
                    timer.Tick += delegate
                    {
                        // SafetyForm is the confirmation dialog raised when "2" is chosen.
                        SafetyForm dialog = Application.OpenForms.OfType<SafetyForm>().FirstOrDefault();
                        if (dialog != null)
                        {
                            timer.Stop();
                            dialog.DialogResult = answer;
                        }
                    };
                    timer.Start();
                    // The change event fires synchronously and shows the modal SafetyForm, so this
                    // line returns only after the timer answers it.
                    runStop.SelectedValue = "2";
                    timer.Dispose();
                    // Cancel keeps "1" and OK stores "2".
                    Assert.Equal(answer == DialogResult.OK ? "2" : "1", device.DeviceParameterSet.GetParameter(1000).Value);
                }
            }
        }

        [Fact]
        public void PlcOptionsFollowTheOnlineStateAndTheTargetSettings()
        {
            IProject project = EditorHost.OpenSample();
            Device device = EditorHost.Device(project, "Controller");
            Guid application = new Guid("{5A000000-0000-0000-0000-000000000003}");
            // Both target settings are set before the window opens, so the page is built with
            // them.
            Services.TargetSettingsManager.Set(device.DeviceIdentification, "deviceconfiguration\\enablePlcOptionsStopProgram", "false");
            Services.TargetSettingsManager.Set(device.DeviceIdentification, "deviceconfiguration\\enableAdditionalSettings", "false");
            // Logging in puts the application online, which disables the bus cycle and run/stop
            // boxes.
            Services.OnlineManager.Login(application);
            try
            {
                using (Form window = OpenPlcOptions(project))
                {
                    Assert.False(EditorHost.Find<ComboBox>(window, "_cbBusCycle").Enabled);
                    Assert.False(EditorHost.Find<ComboBox>(window, "comboBoxRunStop").Enabled);
                    // The earlier test selects the user program at index 2; with the stop program
                    // setting off, only two entries remain, so that choice is absent.
                    Assert.Equal(2, EditorHost.Find<ComboBox>(window, "_comboStopBehaviour").Items.Count);
                    Assert.False(EditorHost.Find<GroupBox>(window, "_grpAdditional").Visible);
                }
            }
            finally
            {
                // Logs out and restores both settings even when an assertion fails, so later tests
                // get the default page.
                Services.OnlineManager.Logout(application);
                Services.TargetSettingsManager.Set(device.DeviceIdentification, "deviceconfiguration\\enablePlcOptionsStopProgram", "true");
                Services.TargetSettingsManager.Set(device.DeviceIdentification, "deviceconfiguration\\enableAdditionalSettings", "true");
            }
        }
    }
}
