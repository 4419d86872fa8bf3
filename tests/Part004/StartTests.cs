/*
 * Exercises the start-up pieces that run without WPF. ClassicFrameHost puts its CodeSysFrame
 * wrapper in place as the engine's frame, and UserMessage forwards messages and prompts to the
 * host's storage and message service. MainWindow builds the main window's model around a fresh
 * project service and a workflow chain the test can inspect. The other tests open a copy of the
 * conveyor project through it and drive save, save-as, archive, home and exit. Shared engine
 * state, such as the open projects, the engine frame and the editor list, is reset in MainWindow
 * or restored in finally blocks so that one test does not leak into another.
 */
using System;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Messages;
using _3S.CoDeSys.StandIn;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.Workflow;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;
using Xunit;

namespace Tests.Part004
{
    /// <summary>
    /// The parts of the start that run without WPF (the classic frame and the message sinks) and the
    /// main window's model. The classic view's navigation bar is WPF, so showing and hiding the classic view does not run here.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void ClassicFrameStartsHiddenBehindTheWrapperWithItsDevicesViewOpen()
        {
            var systemEngine = new SystemEngine();
            var wrapper = new CodeSysFrame(systemEngine, new LengthyOperationModel());
            var host = new ClassicFrameHost(wrapper, systemEngine);

            host.Start();

            // Start installs the wrapper as the engine's frame while keeping its form hidden.
            Assert.Same(wrapper, SystemInstances.Engine.Frame);
            Assert.False(wrapper.Form.Visible);
            Assert.Equal("Devices", wrapper.ActiveView.Caption);
            // Switching to classic puts a different frame object into the engine that still shows
            // the wrapper's form; switching back at the end leaves the engine as Start left it.
            wrapper.SwitchToClassic();
            Assert.Same(wrapper.Form, SystemInstances.Engine.Frame.Form);
            Assert.NotSame(wrapper, SystemInstances.Engine.Frame);
            wrapper.SwitchBackFromClassic();
        }

        [Fact]
        public void MessagesAndPromptsReachTheHost()
        {
            // Both sinks are set here because an earlier test may have replaced them.
            UserMessage.SetMessageSink(new CoDeSysMessageStorage());
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            var storage = _3S.CoDeSys.StandIn.Services.MessageStorage;
            // Counting from the current size lets the test ignore messages that other tests left
            // in the shared storage.
            int before = storage.Messages.Count;

            UserMessage.Error("device missing");

            Assert.Equal(before + 1, storage.Messages.Count);
            // Each stored message pairs a key, whose text names the sender, with the message
            // itself, which carries the severity and the text.
            Assert.Equal("GardeNor", storage.Messages[before].Key.Text);
            Assert.Equal(Severity.Error, storage.Messages[before].Value.Severity);
            Assert.Equal("device missing", storage.Messages[before].Value.Text);

            var messageService = (_3S.CoDeSys.StandIn.MessageService)SystemInstances.Engine.MessageService;
            messageService.Answers.Enqueue(PromptResult.Yes);
            Assert.Equal(PromptResult.Yes, UserMessage.PromptYesNoCancel("save?"));
            // With the queue empty again, the second prompt yields Cancel.
            Assert.Equal(PromptResult.Cancel, UserMessage.PromptWithCancel("go on?"));
        }

        /// <summary>The main window's model as Runner builds it, its workflows switched through the given chain.</summary>
        internal static MainWindowModel MainWindow(IWorkflowChain chain, out ProjectService projectService, ClassicFrameHost classicFrameHost = null)
        {
            // Closing every open project first keeps a primary project from an earlier test out of
            // the new model; ToArray copies the list because closing a project changes it.
            foreach (IProject open in SystemInstances.Engine.Projects.Projects.ToArray())
                open.Close();
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            var systemEngine = new SystemEngine();
            var lengthyOperation = new LengthyOperationModel();
            projectService = new ProjectService(systemEngine, lengthyOperation, new SpecialPaths(new PathSettings()));
            // A host passed in is used as is, so a test can keep a reference to it and start it
            // itself.
            classicFrameHost = classicFrameHost ?? new ClassicFrameHost(new CodeSysFrame(systemEngine, lengthyOperation), systemEngine);
            return new MainWindowModel(classicFrameHost, new ProjectSaver(projectService), new HelpService(),
                new WorkflowBeforeProjectIsOpen(projectService) { WorkflowChain = chain }, projectService, systemEngine);
        }

        [Fact]
        public void SaveInTheMainWindowWritesTheChangedPrimaryProject()
        {
            ProjectService projectService;
            MainWindowModel model = MainWindow(new ProjectTests.Switches(), out projectService);
            FileInfo copy = ProjectTests.Conveyor();

            projectService.OpenAsPrimaryProjectViaCommand(copy, false);
            Assert.True(model.PrimaryProjectLoaded);
            int handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            // Renaming the project's first object marks the project dirty, which gives save
            // something to write.
            Guid device = SystemInstances.ObjectMgr.GetAllObjects(handle).First();
            SystemInstances.ObjectMgr.RenameObject(handle, device, "Renamed_on_save");
            Assert.True(projectService.PrimaryProject.IsDirty);

            model.SaveCurrentProject();

            Assert.False(projectService.PrimaryProject.IsDirty);
            // The new name appears in the file on disk, so save wrote the changed project to its
            // own path.
            Assert.Contains("Renamed_on_save", File.ReadAllText(copy.FullName));
        }

        [Fact]
        public void SaveAsAndArchiveWriteThePrimaryProjectWhereTheUserChooses()
        {
            ProjectService projectService;
            MainWindowModel model = MainWindow(new ProjectTests.Switches(), out projectService);
            FileInfo copy = ProjectTests.Conveyor();
            string folder = FrameRoot.TempFolder(), saveAs = Path.Combine(folder, "Packer.project"), archive = Path.Combine(folder, "Packer.projectarchive");
            projectService.OpenAsPrimaryProjectViaCommand(copy, false);

            // A null choice plays the user cancelling the file dialog; the project must keep its
            // path.
            FileDialogs.Choices.Enqueue(null);
            model.SaveCurrentProjectAs();
            string pathAfterCancel = projectService.PrimaryProject.Path;
            // The choices queue is consumed in order: null for the cancelled save-as, then the new
            // project path, then the archive path.
            FileDialogs.Choices.Enqueue(saveAs);
            model.SaveCurrentProjectAs();
            FileDialogs.Choices.Enqueue(archive);
            model.SaveSendCurrentProjectAsArchive();

            Assert.Equal(copy.FullName, pathAfterCancel);
            Assert.Equal(saveAs, projectService.PrimaryProject.Path);
            // The archive is a zip whose entry named after the saved project holds the same text
            // as the save-as file.
            using (var zip = System.IO.Compression.ZipFile.OpenRead(archive))
            using (var entry = new StreamReader(zip.Entries.Single(e => e.Name == "Packer.project").Open()))
                Assert.Equal(File.ReadAllText(saveAs), entry.ReadToEnd());
        }

        /// <summary>An open editor of the host: records that it was saved.</summary>
        private class Editor : _3S.CoDeSys.Core.Objects.IEditor
        {
            /// <summary>
            /// Counts calls to Save; every other member does nothing or returns an empty value.
            /// </summary>
            public int Saved;
            public int ProjectHandle { get { return -1; } }
            public Guid ObjectGuid { get { return Guid.Empty; } }
            public void SetObject(int nProjectHandle, Guid objectGuid) { }
            public _3S.CoDeSys.Core.Objects.IMetaObject GetObjectToRead() { return null; }
            public void Reload() { }
            public void Save(bool commit) { Saved++; }
        }

        [Fact]
        public void HomeSavesTheEditorsAndClosesTheProjectForTheStartPageUnlessTheUserCancels()
        {
            var chain = new ProjectTests.Switches();
            ProjectService projectService;
            MainWindowModel model = MainWindow(chain, out projectService);
            var editor = new Editor();
            var editors = (_3S.CoDeSys.StandIn.EditorManager)_3S.CoDeSys.StandIn.Services.Engine.EditorManager;
            var answers = ((_3S.CoDeSys.StandIn.MessageService)SystemInstances.Engine.MessageService).Answers;
            projectService.OpenAsPrimaryProjectViaCommand(ProjectTests.Conveyor(), false);
            // A dirty project makes ShowHome ask the user before it closes anything.
            projectService.PrimaryProject.SetDirty();
            editors.AddEditor(editor);
            try
            {
                // Cancel must keep the project open and leave the chain at WorkOnProject, the only
                // switch recorded by opening the project.
                answers.Enqueue(PromptResult.Cancel);
                model.ShowHome();
                bool openAfterCancel = projectService.HasPrimaryProject;
                AllWorkflows[] afterCancel = chain.To.ToArray();
                // No (do not save) closes the project, switches the chain to Start and cleans up
                // once.
                answers.Enqueue(PromptResult.No);
                model.ShowHome();

                Assert.True(openAfterCancel);
                Assert.Equal(new[] { AllWorkflows.WorkOnProject }, afterCancel);
                Assert.False(projectService.HasPrimaryProject);
                Assert.Equal(new[] { AllWorkflows.WorkOnProject, AllWorkflows.Start }, chain.To.ToArray());
                Assert.Equal(1, chain.CleanedUp);
                // Each ShowHome saved the open editor, the cancelled one included, which makes two
                // saves.
                Assert.Equal(2, editor.Saved);
            }
            finally
            {
                // The editor is removed from the shared editor manager whatever the outcome.
                editors.CloseEditor(editor);
            }
        }

        [Fact]
        public void ExitClosesTheStartedClassicFrame()
        {
            var systemEngine = new SystemEngine();
            var wrapper = new CodeSysFrame(systemEngine, new LengthyOperationModel());
            var host = new ClassicFrameHost(wrapper, systemEngine);
            // Start replaces the engine's frame, so the previous frame is kept here and restored
            // in finally.
            _3S.CoDeSys.Core.Views.IFrame before = SystemInstances.Engine.Frame;
            ProjectService projectService;
            MainWindowModel model = MainWindow(new ProjectTests.Switches(), out projectService, host);
            // As the main window starts it when loaded. (Its shutdown callback comes after the WPF navigation bar is removed, which Mono cannot do.)
            host.Start();
            try
            {
                // Closing succeeds and disposes the wrapper's form.
                Assert.True(model.TryToCloseClassicFrame());
                Assert.True(wrapper.Form.IsDisposed);
            }
            finally
            {
                SystemInstances.Engine.Frame = before;
            }
        }
    }
}
