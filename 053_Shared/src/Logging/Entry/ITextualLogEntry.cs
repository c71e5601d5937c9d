namespace Shared.Logging.Entry
{
    /// <summary>
    /// A log entry with a type (e.g. "INFO", "Exception") and text.
    /// </summary>
    public interface ITextualLogEntry : ILogEntry
    {
        string LogType { get; }
        string Detail { get; }
    }
}
