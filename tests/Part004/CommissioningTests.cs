using System;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Online;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using Xunit;

namespace Tests.Part004
{
    /// <summary>F13: commissioning through the online service on the host's simulated controller.</summary>
    public class CommissioningTests
    {
        /// <summary>A copy of the shipped help example, opened as the primary project.</summary>
        private static IProject OpenConveyor()
        {
            string copy = Path.Combine(FrameRoot.TempFolder(), "Conveyor.project");
            File.Copy(Path.Combine(FrameRoot.NewGUI, "Help", "Examples", "en", "Conveyor", "Conveyor.project"), copy);
            foreach (IProject open in SystemInstances.Engine.Projects.Projects.ToArray())
                open.Close();
            return SystemInstances.Engine.Projects.OpenProject(copy, new[] { ProjectAttributes.Primary });
        }

        [Fact]
        public void F13_ActiveApplicationIsLoggedInAndDownloaded()
        {
            OpenConveyor();
            var online = new OnlineService(null, new LengthyOperationModel());

            online.LoginActiveApplication();
            online.DownloadAll();

            OnlineApplication application = online.GetAllOnlineApplications().Single();
            Assert.Equal("Application", application.Name);
            Assert.True(application.IsLoggedIn());
            Assert.Equal(ApplicationState.stop, ((IOnlineApplication6)application.GetOnlineApplication()).ApplicationState);
            Assert.NotEqual(Guid.Empty, ((IOnlineApplication6)application.GetOnlineApplication()).CodeId);
            Assert.False(OnlineService.CanLogin(application.ApplicationGuid));
        }
    }
}
