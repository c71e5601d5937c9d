/*
 * Writes sync client log entries, received as LogEntryDto objects, to an NLog logger: the class
 * logger, or one passed in. Each entry's time, text and severity become one LogEventInfo.
 */
using NLog;
using Dorlavex.Sync.CrossRuntime.WebApi;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dorlavex.Models.Sync
{
    public class SyncClientLogger
    {
        public SyncClientLogger()
        {
            Logger = LogManager.GetCurrentClassLogger();
        }
        public SyncClientLogger(ILogger logger)
        {
            Logger = logger;
        }
        ILogger Logger;
        /// <summary>
        /// Matches an LF not preceded by CR, so "a\nb" becomes "a", Environment.NewLine, "b", while
        /// existing "\r\n" pairs stay as they are. Detail must not be null, since Regex.Replace
        /// throws on null input.
        /// </summary>
        Regex NewLineFix = new Regex("(?<!\r)\n");

        public void WriteLogEntry(LogEntryDto entry)
        {
            var logEventInfo = new LogEventInfo
            {
                TimeStamp = entry.Time.ToLocalTime(),
                Message = NewLineFix.Replace(entry.Detail, Environment.NewLine),
            };
            // Severity is matched exactly and case-sensitively; "error", null or any other value
            // is logged at Info.
            switch (entry.Severity)
            {
                case "ERROR":
                    logEventInfo.Level = LogLevel.Error;
                    break;

                case "WARNING":
                    logEventInfo.Level = LogLevel.Warn;
                    break;

                case "DEBUG":
                    logEventInfo.Level = LogLevel.Debug;
                    break;

                default:
                    logEventInfo.Level = LogLevel.Info;
                    break;
            }
            Logger.Log(logEventInfo);
        }
        public void WriteLogEntryList(IEnumerable<LogEntryDto> entries)
        {
            foreach (var entry in entries)
            {
                WriteLogEntry(entry);
            }
        }
    }
}
