using NLog.Targets;

namespace Dorlavex.Sync.Client.Logger
{
    /// <summary>
    /// Sets how a sync log file target archives and deletes old log files.
    /// </summary>
    public interface ILogRetentionScheme
    {
        void ApplyLogRetentionScheme(FileTarget fileTarget);
    }
}
