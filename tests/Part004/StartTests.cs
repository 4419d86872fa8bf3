using System;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Messages;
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
    /// The parts of the start that run without WPF: the classic frame and the message sinks. The
    /// classic view's navigation bar is WPF, so showing and hiding the classic view does not run here.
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

            Assert.Same(wrapper, SystemInstances.Engine.Frame);
            Assert.False(wrapper.Form.Visible);
            Assert.Equal("Devices", wrapper.ActiveView.Caption);
            wrapper.SwitchToClassic();
            Assert.Same(wrapper.Form, SystemInstances.Engine.Frame.Form);
            Assert.NotSame(wrapper, SystemInstances.Engine.Frame);
            wrapper.SwitchBackFromClassic();
        }

        [Fact]
        public void MessagesAndPromptsReachTheHost()
        {
            UserMessage.SetMessageSink(new CoDeSysMessageStorage());
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            var storage = _3S.CoDeSys.StandIn.Services.MessageStorage;
            int before = storage.Messages.Count;

            UserMessage.Error("device missing");

            Assert.Equal(before + 1, storage.Messages.Count);
            Assert.Equal("GardeNor", storage.Messages[before].Key.Text);
            Assert.Equal(Severity.Error, storage.Messages[before].Value.Severity);
            Assert.Equal("device missing", storage.Messages[before].Value.Text);

            var messageService = (_3S.CoDeSys.StandIn.MessageService)SystemInstances.Engine.MessageService;
            messageService.Answers.Enqueue(PromptResult.Yes);
            Assert.Equal(PromptResult.Yes, UserMessage.PromptYesNoCancel("save?"));
            Assert.Equal(PromptResult.Cancel, UserMessage.PromptWithCancel("go on?"));
        }

        [Fact]
        public void F8_SaveInTheMainWindowWritesTheChangedPrimaryProject()
        {
            string copy = Path.Combine(FrameRoot.TempFolder(), "Conveyor.project");
            File.Copy(Path.Combine(FrameRoot.NewGUI, "Help", "Examples", "en", "Conveyor", "Conveyor.project"), copy);
            foreach (IProject open in SystemInstances.Engine.Projects.Projects.ToArray())
                open.Close();
            // The main window's model as Runner builds it.
            var systemEngine = new SystemEngine();
            var lengthyOperation = new LengthyOperationModel();
            var projectService = new ProjectService(systemEngine, lengthyOperation, new SpecialPaths(new PathSettings()));
            var classicFrameHost = new ClassicFrameHost(new CodeSysFrame(systemEngine, lengthyOperation), systemEngine);
            var model = new MainWindowModel(classicFrameHost, new ProjectSaver(projectService), new HelpService(),
                new WorkflowBeforeProjectIsOpen(projectService), projectService, systemEngine);

            projectService.OpenAsPrimaryProjectViaCommand(new FileInfo(copy), false);
            Assert.True(model.PrimaryProjectLoaded);
            int handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid device = SystemInstances.ObjectMgr.GetAllObjects(handle).First();
            SystemInstances.ObjectMgr.RenameObject(handle, device, "Renamed_in_F8");
            Assert.True(projectService.PrimaryProject.IsDirty);

            model.SaveCurrentProject();

            Assert.False(projectService.PrimaryProject.IsDirty);
            Assert.Contains("Renamed_in_F8", File.ReadAllText(copy));
        }
    }
}
