/*
 * Collects log messages in memory as LogEntryDto records holding UTC time, severity and text, and
 * exposes them through LogEntries. Every write goes through one lock, so concurrent callers can
 * add entries. Debug messages are recorded only while FileLoggerFactory.DebugOn is set, and
 * warnings are stored with the severity "WARNING".
 */
using Dorlavex.Sync.CrossRuntime.WebApi;

using Shared.Logger;
using Shared.Logging.Logger;

using System;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client
{
    internal class ServiceLogger : ILogger, IServiceLogsProvider
    {
        public List<LogEntryDto> LogEntries { get; } = new List<LogEntryDto>();

        private readonly object semaphore = new object();

        private bool disposed = false;

        public virtual void Debug(string message)
        {
            if (FileLoggerFactory.DebugOn) { Log("DEBUG", message); }
        }

        public virtual void Debug(string message, params object[] args)
        {
            if (FileLoggerFactory.DebugOn) { Log("DEBUG", message, args); }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Error(string message) { Log("ERROR", message); }

        public virtual void Error(string message, params object[] args) { Log("ERROR", message, args); }

        public virtual void Info(string message) { Log("INFO", message); }

        public virtual void Info(string message, params object[] args) { Log("INFO", message, args); }

        public virtual void Warn(string message) { Log("WARNING", message); }

        public virtual void Warn(string message, params object[] args) { Log("WARNING", message, args); }

        /// <summary>
        /// Only sets the disposed flag. Entries already collected stay in LogEntries.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            disposed = true;
        }

        private void Log(string severity, string message)
        {
            lock (semaphore)
            {
                LogEntries.Add(new LogEntryDto() { Time = DateTime.UtcNow, Severity = severity, Detail = message });
            }
        }

        /// <summary>
        /// The message is formatted with string.Format before the lock is taken. A placeholder with
        /// no matching argument throws FormatException to the caller, and no entry is added.
        /// </summary>
        private void Log(string severity, string message, params object[] args) { Log(severity, string.Format(message, args)); }
    }
}
