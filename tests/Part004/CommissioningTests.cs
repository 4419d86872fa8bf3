/*
 * Runs the online service against the simulated controller: login, download, start and stop,
 * source download and upload, refused login, and archive extraction. Each test builds its own
 * project and online services and opens a copy of the sample project. File dialogs are answered
 * from FileDialogs.Choices, and message prompts from MessageService.Answers. Each answer is queued
 * before the call that would show the dialog, because that call consumes the answer while it runs.
 * Errors are read from MessageService.Errors after the call that reports them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.StandIn;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Util;
using Xunit;

namespace Tests.Part004
{
    /// <summary>Commissioning through the online service on the host's simulated controller, and extracting an archive.</summary>
    public class CommissioningTests
    {
        /// <summary>
        /// Casts to IOnlineApplication6 to read the application state and code id.
        /// </summary>
        private static IOnlineApplication6 State(OnlineApplication application)
        {
            return (IOnlineApplication6)application.GetOnlineApplication();
        }

        [Fact]
        public void ApplicationIsLoggedInDownloadedStartedAndStopped()
        {
            // As Runner builds them, on a copy of the shipped help example.
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            var online = new OnlineService(projects, new LengthyOperationModel());
            int handle = projects.OpenAsPrimaryProject(ProjectTests.Conveyor()).Handle;
            OnlineApplication application = online.GetAllOnlineApplications().Single();
            Guid guid = application.ApplicationGuid;
            // The callback sets this flag only when login leads to the device parameters; a
            // successful login leaves it false.
            bool toDeviceParameters = false;

            online.LoginApplication(handle, guid, device => toDeviceParameters = true);
            online.DownloadAll();
            online.StartApplication(handle, guid);
            // The state is captured between start and stop, because only the stopped state is
            // visible afterwards.
            ApplicationState started = State(application).ApplicationState;
            online.StopApplication(handle, guid);

            Assert.Equal("Application", application.Name);
            Assert.True(application.IsLoggedIn());
            // A download leaves a non-empty code id.
            Assert.NotEqual(Guid.Empty, State(application).CodeId);
            Assert.Equal(ApplicationState.run, started);
            Assert.Equal(ApplicationState.stop, State(application).ApplicationState);
            Assert.False(toDeviceParameters);
            online.LogoutApplication(handle, guid);
            // After logout the application can be logged in again.
            Assert.True(OnlineService.CanLogin(guid));
        }

        [Fact]
        public void SourceIsDownloadedAndUploadedAndThePolledStateFollowsLoginDownloadAndStart()
        {
            // CommissioningModel holds WPF brushes and does not load under Mono: the online service steps its commands and poll take.
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            var online = new OnlineService(projects, new LengthyOperationModel());
            var project = projects.OpenAsPrimaryProject(ProjectTests.Conveyor());
            OnlineApplication application = online.GetAllOnlineApplications().Single();
            Guid device = ((_3S.CoDeSys.ApplicationObject.IApplicationObject)Services.ObjectManager.GetObjectToRead(project.Handle, application.ApplicationGuid).Object).DeviceGuid;
            var polled = new System.Collections.Generic.List<_3S.CoDeSys.DeviceObject.IModuleRuntimeInfo>();

            // Before login no status is available, so this entry is null.
            polled.Add(online.TryGetOnlineStatus(project, device));
            bool sourceDownloadBeforeLogin = online.SourceDownloadEnabled();
            online.LoginActiveApplication();
            polled.Add(online.TryGetOnlineStatus(project, device));
            online.MultipleDownload();
            polled.Add(online.TryGetOnlineStatus(project, device));
            online.StartApplication(project.Handle, application.ApplicationGuid);
            polled.Add(online.TryGetOnlineStatus(project, device));
            bool sourceDownloadAfterLogin = online.SourceDownloadEnabled();
            online.SourceDownload();
            online.LogoutApplication(project.Handle, application.ApplicationGuid);
            string uploaded = Path.Combine(Path.GetDirectoryName(project.Path), "Uploaded.project");
            // Queued before SourceUpload, which takes it as the file dialog's choice and opens the
            // result as the primary project.
            FileDialogs.Choices.Enqueue(uploaded);
            online.SourceUpload();

            Assert.Null(polled[0]);
            // Each step adds one bit: login gives 16|32 = 48, download adds 64 for 112, and start
            // adds 128 for 240.
            Assert.Equal(new uint[] { 16 | 32, 16 | 32 | 64, 16 | 32 | 64 | 128 }, polled.Skip(1).Select(info => info.Status));
            Assert.False(sourceDownloadBeforeLogin);
            Assert.True(sourceDownloadAfterLogin);
            // The uploaded file matches the project whose source was downloaded before logout.
            Assert.Equal(File.ReadAllText(project.Path), File.ReadAllText(uploaded));
            Assert.Equal(uploaded, projects.PrimaryProject.Path);
        }

        [Fact]
        public void ProjectUploadedWithNoneOpenIsOpenedAndWithoutAnArchiveTheErrorIsReported()
        {
            // The start page's Upload Project (CommissioningUploadProject, whose model holds WPF brushes) goes on only when the upload leaves a project open.
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            var online = new OnlineService(projects, new LengthyOperationModel());
            // Installs the prompt sink so that errors and prompts reach the engine's message
            // service, where the test reads them.
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            var messages = (MessageService)Services.Engine.MessageService;
            projects.ClosePrimaryProject();
            // With every controller's archive cleared, the first upload has nothing to fetch.
            foreach (var controller in Services.OnlineManager.Controllers)
                controller.Value.SourceArchive = null;

            online.SourceUpload();
            // Captured before the project is reopened, so it records whether the failed upload
            // left a project open.
            bool openedWithoutArchive = projects.HasPrimaryProject;
            string error = messages.Errors.LastOrDefault();
            var project = projects.OpenAsPrimaryProject(ProjectTests.Conveyor());
            // Stores the project's source on the controller, which the second upload then fetches.
            online.SourceDownload();
            string downloaded = File.ReadAllText(project.Path);
            projects.ClosePrimaryProject();
            string uploaded = Path.Combine(FrameRoot.TempFolder(), "Machine.project");
            FileDialogs.Choices.Enqueue(uploaded);
            // With no project open, the upload saves to the queued path and opens it.
            online.SourceUpload();

            Assert.False(openedWithoutArchive);
            Assert.Equal("No controller holds a source archive.", error);
            Assert.Equal(uploaded, projects.PrimaryProject.Path);
            Assert.Equal(downloaded, File.ReadAllText(uploaded));
            // The opened upload contains the single application.
            Assert.Equal("Application", online.GetAllOnlineApplications().Single().Name);
        }

        [Fact]
        public void RefusedLoginForInvalidCommunicationSettingsLeadsToTheDeviceParameters()
        {
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            var online = new OnlineService(projects, new LengthyOperationModel());
            int handle = projects.OpenAsPrimaryProject(ProjectTests.Conveyor()).Handle;
            OnlineApplication application = online.GetAllOnlineApplications().Single();
            Guid device = ((_3S.CoDeSys.ApplicationObject.IApplicationObject)Services.ObjectManager.GetObjectToRead(handle, application.ApplicationGuid).Object).DeviceGuid;
            ((OnlineDevice)Services.OnlineManager.GetOnlineDevice(device)).CommunicationSettingsValid = false;
            ((MessageService)Services.Engine.MessageService).Answers.Enqueue(_3S.CoDeSys.Core.PromptResult.OK);
            // Starts empty so the assertion can tell that the callback received the device guid.
            Guid toDeviceParameters = Guid.Empty;

            // The validity flag lives on the online device held by Services, so finally restores
            // it even if login throws.
            try
            {
                // Invalid settings refuse the login. The queued OK answers the prompt, and the
                // callback then receives the device guid.
                online.LoginApplication(handle, application.ApplicationGuid, guid => toDeviceParameters = guid);
            }
            finally
            {
                ((OnlineDevice)Services.OnlineManager.GetOnlineDevice(device)).CommunicationSettingsValid = true;
            }

            Assert.Equal(device, toDeviceParameters);
            Assert.False(application.IsLoggedIn());
            // The login leaves the message service of the same type installed.
            Assert.IsType<MessageService>(Services.Engine.MessageService);
        }

        [Fact]
        public void ArchiveIsExtractedAndAnExistingProjectIsKeptWhenTheUserSaysNo()
        {
            // ProjectService.CallExtractArchiveCmd (the start page's) opens a WPF file dialog, which Mono lacks: the frame's extraction the commissioning upload takes.
            // An archive of the host stand-in's form: a zip holding the project file.
            string folder = FrameRoot.TempFolder(), archive = Path.Combine(folder, "Conveyor.projectarchive");
            // The archive is a zip whose single entry is the project file, created in a fresh temp
            // folder.
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
                zip.CreateEntryFromFile(Path.Combine(FrameRoot.NewGUI, "Help", "Examples", "en", "Conveyor", "Conveyor.project"), "Conveyor.project");
            // Extraction needs no project service, so null is passed.
            var online = new OnlineService(null, new LengthyOperationModel());
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            string extracted, again;

            // Extracts beside the archive, giving folder\Conveyor.project.
            online.ExtractFromArchive(archive, out extracted);
            File.WriteAllText(extracted, "changed");
            ((MessageService)Services.Engine.MessageService).Answers.Enqueue(_3S.CoDeSys.Core.PromptResult.No);
            // The file now exists, so the queued No answers the overwrite prompt. The changed file
            // is kept, and the same path is returned.
            online.ExtractFromArchive(archive, out again);

            Assert.Equal(Path.Combine(folder, "Conveyor.project"), extracted);
            Assert.Equal(extracted, again);
            Assert.Equal("changed", File.ReadAllText(extracted));
        }
    }
}
