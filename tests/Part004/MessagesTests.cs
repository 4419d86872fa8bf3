using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.StandIn;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.Logging;
using Xunit;

namespace Tests.Part004
{
    /// <summary>F1: logging to the file the configuration names, messages and prompts reaching the host.</summary>
    public class MessagesTests
    {
        [Fact]
        public void F1_MessagesAndPromptsReachTheHostsMessageStorageAndService()
        {
            // The sinks Runner sets before it builds any service.
            UserMessage.SetMessageSink(new CoDeSysMessageStorage());
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            var service = (MessageService)Services.Engine.MessageService;
            service.Answers.Enqueue(PromptResult.No);

            UserMessage.Error("Device not reachable");
            PromptResult answer = UserMessage.PromptYesNoCancel("Save the project?");
            PromptResult unanswered = UserMessage.PromptWithCancel("Close the project?");

            var last = Services.MessageStorage.Messages.Last();
            Assert.Equal("GardeNor", last.Key.Text);
            Assert.Equal("Device not reachable", last.Value.Text);
            Assert.Equal(_3S.CoDeSys.Core.Messages.Severity.Error, last.Value.Severity);
            Assert.Equal(PromptResult.No, answer);
            Assert.Equal(PromptResult.Cancel, unanswered);
            Assert.Contains("Prompt: Save the project?", service.Messages);
        }

        [Fact]
        public void F1_ErrorsAreLoggedToTheFileTheLog4netConfigurationNames()
        {
            string logFile = FrameRoot.Path + "IXMETORNewGui.log";
            // The configuration Runner looks for in the NewGUI folder, read by the frame's log4net logger.
            var logger = (ILogging)FrameRoot.Create("GardeNor.Frame.Plugin.Logging.Log4NetLogger", FrameRoot.NewGUI + Path.DirectorySeparatorChar + "log4net.config");
            Log.SetLogger(logger);

            string message = "Routing timed out " + System.Guid.NewGuid();
            Log.Error(message);
            log4net.LogManager.Shutdown();

            Assert.Contains(File.ReadAllLines(logFile), line => line.Contains("ERROR") && line.Contains(message));
        }
    }
}
