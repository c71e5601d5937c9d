using System.Collections.Generic;
using Shared.Logging.Entry;

namespace Shared.Logging.Destination
{
    /// <summary>
    /// Where log entries of one kind are stored.
    /// </summary>
    public interface ILogDestination<TEntry> where TEntry : ILogEntry
    {
        void Save(TEntry logEntry);
        void SaveAll(ICollection<TEntry> logEntries);
    }
}
