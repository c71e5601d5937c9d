using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Shared.Logging.Logger
{
    /// <summary>
    /// An <see cref="ILogger"/> over the NLog logger named after the class that created it, so it
    /// writes to whatever targets the current NLog configuration holds.
    /// </summary>
    public class NLogCurrentClassLoggerWrapper : ILogger
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NLogCurrentClassLoggerWrapper()
        {
            var callingType = new StackFrame(1, false).GetMethod()?.DeclaringType;
            Logger = NLog.LogManager.GetLogger(callingType?.FullName ?? typeof(NLogCurrentClassLoggerWrapper).FullName);
        }

        public NLogCurrentClassLoggerWrapper(NLog.ILogger logger)
        {
            Logger = logger;
        }

        private NLog.ILogger Logger { get; }

        public void Debug(string message) => Logger.Debug(message);
        public void Debug(string message, params object[] args) => Logger.Debug(message, args);
        public void Info(string message) => Logger.Info(message);
        public void Info(string message, params object[] args) => Logger.Info(message, args);
        public void Warn(string message) => Logger.Warn(message);
        public void Warn(string message, params object[] args) => Logger.Warn(message, args);
        public void Error(string message) => Logger.Error(message);
        public void Error(string message, params object[] args) => Logger.Error(message, args);

        /// <summary>
        /// Flushes buffered targets; the NLog logger itself is shared and stays usable.
        /// </summary>
        public void Dispose()
        {
            Logger.Factory?.Flush();
        }
    }
}
