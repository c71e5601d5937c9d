/*
 * Fans log calls out to the loggers collected through AddLogger, so one ILogger can stand for
 * several.
 */
using System.Collections.Generic;

namespace Shared.Logging.Logger
{
    /// <summary>
    /// Writes each message to every logger added, in the order they were added. Disposing it does
    /// not dispose the loggers it holds.
    /// </summary>
    public class CompositeLogger : ILogger
    {
        /// <summary>
        /// Filled only by AddLogger; with none added, every log call below does nothing.
        /// </summary>
        private readonly List<ILogger> _loggers = new List<ILogger>();

        public void AddLogger(ILogger logger)
        {
            // Nulls are dropped here, so the ForEach calls never meet a null logger.
            if (logger != null) _loggers.Add(logger);
        }

        /// <summary>
        /// An exception thrown by one logger ends the ForEach, so the loggers after it do not get
        /// that message.
        /// </summary>
        public void Debug(string message) => _loggers.ForEach(l => l.Debug(message));
        public void Debug(string message, params object[] args) => _loggers.ForEach(l => l.Debug(message, args));
        public void Info(string message) => _loggers.ForEach(l => l.Info(message));
        public void Info(string message, params object[] args) => _loggers.ForEach(l => l.Info(message, args));
        public void Warn(string message) => _loggers.ForEach(l => l.Warn(message));
        public void Warn(string message, params object[] args) => _loggers.ForEach(l => l.Warn(message, args));
        public void Error(string message) => _loggers.ForEach(l => l.Error(message));
        public void Error(string message, params object[] args) => _loggers.ForEach(l => l.Error(message, args));

        public void Dispose()
        {
        }
    }
}
