using System;
using System.Collections.Generic;
using Shared.Logging.Entry.EventLog;

namespace Shared.Logging.Destination.EventLog
{
    /// <summary>
    /// Writes entries to the system event log under <see cref="Source"/>. Where the event log can't
    /// be written (no such log on this system, no right to create the source), the entry goes to
    /// the NLog logger of that name instead; saving never throws.
    /// </summary>
    public class EventLogDestination : ILogDestination<IEventLogEntry>
    {
        public const string DefaultSource = "Application";

        public static EventLogDestination Instance { get; } = new EventLogDestination(DefaultSource);

        public EventLogDestination(string source)
        {
            Source = source;
        }

        public string Source { get; }

        public void Save(IEventLogEntry logEntry)
        {
            var message = logEntry.LogType + Environment.NewLine + logEntry.Detail;
            try
            {
                System.Diagnostics.EventLog.WriteEntry(Source, message, logEntry.EntryType);
            }
            catch (Exception)
            {
                try
                {
                    var logger = NLog.LogManager.GetLogger(Source);
                    switch (logEntry.EntryType)
                    {
                        case System.Diagnostics.EventLogEntryType.Error:
                        case System.Diagnostics.EventLogEntryType.FailureAudit:
                            logger.Error(message);
                            break;
                        case System.Diagnostics.EventLogEntryType.Warning:
                            logger.Warn(message);
                            break;
                        default:
                            logger.Info(message);
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void SaveAll(ICollection<IEventLogEntry> logEntries)
        {
            foreach (var entry in logEntries)
                Save(entry);
        }
    }
}
