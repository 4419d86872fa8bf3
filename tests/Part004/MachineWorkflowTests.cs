using System;
using System.IO;
using System.Reflection;
using System.Threading;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using Xunit;

namespace Tests.Part004
{
    /// <summary>F16: the machine workflows that start the maker's programs (stand-ins shipped in FirmwareLoaders).</summary>
    public class MachineWorkflowTests
    {
        private static object DownloadToMachine()
        {
            return FrameRoot.Create("GardeNor.Frame.Plugin.Domain.MachineWorkflows.DownloadToMachine", new ExternalApplicationService());
        }

        [Fact]
        public void F16_DownloadToMachineStartsTheProgramItsConfigurationNames()
        {
            string loaders = FrameRoot.Path + "FirmwareLoaders";
            string started = Path.Combine(loaders, "started.log");
            File.Delete(started);
            string config = Path.Combine(FrameRoot.TempFolder(), "DownLoadToMachine.xml");
            File.WriteAllText(config, "<DownloadToMachine><DownloadToMachineApplication>" + Path.Combine(loaders, "DownloadToMachine.sh")
                + "</DownloadToMachineApplication></DownloadToMachine>");

            FrameRoot.Call(DownloadToMachine(), "StartDownloadApplication", config);

            for (int i = 0; i < 100 && !File.Exists(started); i++)
                Thread.Sleep(50);
            Assert.Contains("download to machine started", File.ReadAllText(started));
        }

        [Fact]
        public void DownloadToMachineConfigurationWithoutTheProgramIsRefused()
        {
            string config = Path.Combine(FrameRoot.TempFolder(), "DownLoadToMachine.xml");
            File.WriteAllText(config, "<DownloadToMachine />");

            var thrown = Assert.Throws<TargetInvocationException>(() => FrameRoot.Call(DownloadToMachine(), "StartDownloadApplication", config));
            Assert.IsType<ArgumentException>(thrown.InnerException);
        }
    }
}
