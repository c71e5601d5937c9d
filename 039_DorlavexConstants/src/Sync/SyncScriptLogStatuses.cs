namespace Dorlavex.Constants.Sync
{
    /// <summary>
    /// Statuses of sync scripts that we want to log for later viewing
    /// </summary>
    public static class SyncScriptLogStatuses
    {
        /// <summary>
        /// Only these two outcomes are recorded for sync scripts.
        /// </summary>
        public const string SUCCESS = "Success";
        public const string ERROR = "Error";
    }
}
