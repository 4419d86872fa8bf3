using System.IO;
using GardeNor.Frame.Plugin.Logging;
using Xunit;

namespace Tests.Part004
{
    /// <summary>Logging to the file the configuration names (messages and prompts: StartTests).</summary>
    public class LoggingTests
    {
        [Fact]
        public void ErrorsAreLoggedToTheFileTheLog4netConfigurationNames()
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
