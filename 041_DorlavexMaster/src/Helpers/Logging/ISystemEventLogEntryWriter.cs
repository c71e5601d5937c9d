/*
 * Writes an error entry from a source name and message text.
 */
namespace Dorlavex.Master.Helpers.Logging
{
    public interface ISystemEventLogEntryWriter
    {
        void WriteError(string source, string message);
    }
}
