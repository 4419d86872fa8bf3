/*
 * Tests the machine workflows by their effects. DownloadToMachine is created and called by
 * reflection with a configuration file that names a script, and the test waits for the file that
 * script writes; a configuration without the program name makes the called method throw. Opening a
 * project for commissioning uses a counting ICommissioningMachine, so a file that is not a project
 * must start no commissioning, while a real project becomes primary and is commissioned once.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using Xunit;

namespace Tests.Part004
{
    /// <summary>The machine workflows that start the maker's programs (stand-ins shipped in FirmwareLoaders).</summary>
    public class MachineWorkflowTests
    {
        /// <summary>
        /// Builds the internal class through its constructor that takes an
        /// ExternalApplicationService, giving a fresh instance on each call.
        /// </summary>
        private static object DownloadToMachine()
        {
            return FrameRoot.Create("GardeNor.Frame.Plugin.Domain.MachineWorkflows.DownloadToMachine", new ExternalApplicationService());
        }

        [Fact]
        public void DownloadToMachineStartsTheProgramItsConfigurationNames()
        {
            string loaders = FrameRoot.Path + "FirmwareLoaders";
            string started = Path.Combine(loaders, "started.log");
            // Deleting the marker first means that only this run's start can create it.
            File.Delete(started);
            string config = Path.Combine(FrameRoot.TempFolder(), "DownLoadToMachine.xml");
            File.WriteAllText(config, "<DownloadToMachine><DownloadToMachineApplication>" + Path.Combine(loaders, "DownloadToMachine.sh")
                + "</DownloadToMachineApplication></DownloadToMachine>");

            FrameRoot.Call(DownloadToMachine(), "StartDownloadApplication", config);

            // The program runs on its own, so the test polls for up to about five seconds (100 ×
            // 50 ms) before reading the marker.
            for (int i = 0; i < 100 && !File.Exists(started); i++)
                Thread.Sleep(50);
            Assert.Contains("download to machine started", File.ReadAllText(started));
        }

        /// <summary>CommissioningMachine, whose controls are WPF: records that it went on to commissioning.</summary>
        private class Commissioning : GardeNor.Frame.Plugin.Workflow.MachineWorkflows.ICommissioningMachine
        {
            /// <summary>
            /// Counts the calls, so a test can tell whether commissioning followed each selection.
            /// </summary>
            public int Shown;
            public void ShowCommissioningWorkflow() { Shown++; }
        }

        [Fact]
        public void MachineChosenForCommissioningIsOpenedAndCommissionedUnlessItIsNoProject()
        {
            // CommissioningMachine's project handler, as it builds it, with Runner's project service.
            var projects = new GardeNor.Frame.Plugin.CoDeSys.ProjectService(new GardeNor.Frame.Plugin.CoDeSys.SystemEngine(),
                new GardeNor.Frame.Plugin.Classic.LengthyOperationModel(), new GardeNor.Frame.Plugin.Util.SpecialPaths(new GardeNor.Frame.Plugin.Util.PathSettings()));
            var commissioning = new Commissioning();
            var handler = new GardeNor.Frame.Plugin.ViewModel.MachineWorkflows.OpenProjectForCommissioningTask(projects, commissioning);
            FileInfo machine = ProjectTests.Conveyor();
            string broken = Path.Combine(FrameRoot.TempFolder(), "Broken.project");
            File.WriteAllText(broken, "no project");

            // The broken file goes first, so the count taken right after it shows that it alone
            // started no commissioning.
            handler.HandleProjectSelected(new FileInfo(broken));
            int shownForBroken = commissioning.Shown;
            handler.HandleProjectSelected(machine);

            Assert.Equal(0, shownForBroken);
            Assert.Equal(1, commissioning.Shown);
            Assert.Equal(machine.FullName, projects.PrimaryProject.Path);
        }

        [Fact]
        public void DownloadToMachineConfigurationWithoutTheProgramIsRefused()
        {
            string config = Path.Combine(FrameRoot.TempFolder(), "DownLoadToMachine.xml");
            File.WriteAllText(config, "<DownloadToMachine />");

            // Reflection's Invoke wraps the method's exception, so the ArgumentException is found
            // as the inner exception.
            var thrown = Assert.Throws<TargetInvocationException>(() => FrameRoot.Call(DownloadToMachine(), "StartDownloadApplication", config));
            Assert.IsType<ArgumentException>(thrown.InnerException);
        }
    }
}
