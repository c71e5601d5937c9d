using System.Diagnostics;

namespace Shared.Logging.Entry.EventLog
{
    /// <summary>
    /// An entry for the system event log.
    /// </summary>
    public interface IEventLogEntry : ITextualLogEntry
    {
        EventLogEntryType EntryType { get; }
    }
}
