using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Messages;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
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
    }
}
