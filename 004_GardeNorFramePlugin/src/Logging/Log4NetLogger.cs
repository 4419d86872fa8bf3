/*
 * Sends error messages to log4net through a logger named "default"; the constructor configures
 * log4net from the given XML file first, and Dispose does nothing.
 */
using System;
using System.IO;

namespace GardeNor.Frame.Plugin.Logging
{
    internal class Log4NetLogger : ILogging, IDisposable
    {
        private readonly log4net.ILog logger;

        public Log4NetLogger(string configurationFile)
        {
            // This configures log4net's shared repository, so it affects every log4net logger in
            // the process.
            log4net.Config.XmlConfigurator.Configure(new FileInfo(configurationFile));

            logger = log4net.LogManager.GetLogger("default");
        }

        public void Dispose()
        {
        }

        public void Error(string message)
        {
            logger.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            logger.Error(message, exception);
        }

        public void Error(Exception exception)
        {
            logger.Error(exception);
        }
    }
}
