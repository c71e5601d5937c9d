namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The state of an item's sync log within a session; stored as text (ToStorage).
    /// </summary>
    public enum ItemLogStatus
    {
        Syncing,
        Finished,
        Failed,
        Canceled
    }
}
