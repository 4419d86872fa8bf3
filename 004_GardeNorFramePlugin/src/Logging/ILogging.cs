/*
 * Disposable error logger that accepts a message, an exception, or both.
 */
using System;

namespace GardeNor.Frame.Plugin.Logging
{
    public interface ILogging : IDisposable
    {
        void Error(string message);
        void Error(string message, Exception exception);
        void Error(Exception exception);
    }
}
