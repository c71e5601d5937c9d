/*
 * Provides an NLog helper that picks the log level from a severity string, and a writer that
 * records error entries in the Windows event log under a given source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NLog;

namespace Dorlavex.Master.Helpers.Logging
{
    #region Class extension methods

    /// <summary>
    /// Additional extension methods for NLog's ILogger.
    /// </summary>
    public static class ILoggerExtensions
    {
        public static void LogBySeverity(this ILogger logger, string severity, object value)
        {
            var severityDictionary = new Dictionary<string, Action<object>>
            {
                {"DEBUG", logger.Debug},
                {"INFO", logger.Info},
                {"WARNING", logger.Warn},
                {"ERROR", logger.Error}
            };

            // Lookup uses the exact, case-sensitive key. An unknown or differently cased severity
            // such as "Warning" logs at Info, and a null severity throws from the dictionary
            // lookup.
            severityDictionary.TryGetValue(severity, out var result);

            if (result == null) 
                result = logger.Info;
            
            result.Invoke(value);
        }
    }

    #endregion

    public class SystemEventLogEntryWriter : ISystemEventLogEntryWriter
    {
        public void WriteError(string source, string message)
        {
            EventLog.WriteEntry(source, message, EventLogEntryType.Error);
        }
    }
}
