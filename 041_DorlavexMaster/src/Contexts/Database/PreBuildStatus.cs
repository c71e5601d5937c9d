namespace Dorlavex.Master.Contexts.Database
{
    /// <summary>
    /// Provides a status for db pre build requests based on a given dbs current sync state.
    /// </summary>
    public enum PreBuildStatus
    {
        /// <summary>
        /// Ready to be built, no detectable Files syncing on it currently.
        /// </summary>
        Ready,
        /// <summary>
        /// Already building, previous build has not finished.
        /// </summary>
        AlreadyBuilding,
        /// <summary>
        /// Files currently syncing/pending sync on the database.
        /// </summary>
        SyncPending
    }
}
