/*
 * Pairs an exception with the log entry it stopped, for the system event log. Detail joins the
 * exception's message with the original entry's type, timestamp and text.
 */
using System;
using System.Diagnostics;
using Shared.Extensions;
using Shared.Logging.Entry;
using Shared.Logging.Entry.EventLog;

namespace Shared.Logger
{
    /// <summary>
    /// An entry that could not be written to its own destination, with the exception that stopped
    /// it, for the system event log.
    /// </summary>
    public class EventLogEntry : IEventLogEntry
    {
        public EventLogEntry(Exception exception, ITextualLogEntry originalEntry, EventLogEntryType entryType)
        {
            Exception = exception;
            OriginalEntry = originalEntry;
            EntryType = entryType;
            // Stamped in UTC at construction, apart from the original entry's own LogDateTime.
            LogDateTime = DateTime.UtcNow;
        }

        public Exception Exception { get; }
        public ITextualLogEntry OriginalEntry { get; }
        public EventLogEntryType EntryType { get; }
        public DateTime LogDateTime { get; }
        /// <summary>
        /// Without an original entry, the entry type's name (e.g. "Error") is used.
        /// </summary>
        public string LogType => OriginalEntry?.LogType ?? EntryType.ToString();

        public string Detail
        {
            get
            {
                // A null exception starts Detail empty, leaving only the original entry's part.
                var detail = Exception?.GetMessage(true, true) ?? string.Empty;
                if (OriginalEntry != null)
                {
                    // "o" writes the original timestamp in round-trip ISO 8601 form.
                    detail += Environment.NewLine + "Original entry (" + OriginalEntry.LogType + ", "
                        + OriginalEntry.LogDateTime.ToString("o") + "):" + Environment.NewLine + OriginalEntry.Detail;
                }
                return detail;
            }
        }
    }
}
