namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// This struct contains the strings of a database status.
    /// </summary>
    public static class DatabaseStatuses
    {
        /// <summary>
        /// Database available.
        /// </summary>
        public const string Available = "Available";

        /// <summary>
        /// Database building in progress.
        /// </summary>
        public const string Building = "Building";

        /// <summary>
        /// Database building failed.
        /// </summary>
        public const string Failed = "Failed";

        /// <summary>
        /// Database build queued.
        /// </summary>
        public const string Queued = "Queued";

        /// <summary>
        /// Database done with build already but pending server sync.
        /// </summary>
        public const string SyncPending = "SyncPending";

        /// <summary>
        /// Database unavailable.
        /// </summary>
        public const string Unavailable = "Unavailable";
    }
}
