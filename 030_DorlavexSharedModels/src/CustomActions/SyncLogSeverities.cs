/*
 * Severity names for ISyncSourcesAPI.Log, reached through ISyncAPI.LogSeverities as instance
 * fields.
 */
namespace Dorlavex.SharedModels.CustomActions
{
    public class SyncLogSeverities
    {
        public readonly string DEBUG = "DEBUG";
        public readonly string ERROR = "ERROR";
        public readonly string INFO = "INFO";
        public readonly string WARNING = "WARNING";
    }
}
