namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The state of a source's sync session log; stored as text (ToStorage).
    /// </summary>
    public enum SessionLogStatus
    {
        Syncing,
        Finished,
        Failed,
        Canceled
    }
}
