/*
 * Logs a build log entry, and doMirror defaults to true.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Logging
{
    public interface IBuildLogger
    {
        void Log(LogEntry logEntry, bool doMirror = true);
    }
}
