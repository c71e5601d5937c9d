namespace Shared.Models
{
    /// <summary>
    /// The state of a database, stored by name. Undefined (also named Default) means no status has
    /// been set.
    /// </summary>
    public enum DatabaseStatus
    {
        Undefined = 0,
        Default = Undefined,
        Normal,
        Available,
        QueuedToBuild,
        Building,
        Rebuilding,
        PostBuildStorage,
        SyncPending,
        Restore,
        Failed,
        Deleted
    }
}
