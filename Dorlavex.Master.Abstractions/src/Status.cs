namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The status of a source (Syncing) or of an upload session and its item sessions (Open);
    /// stored as text (ToStorage).
    /// </summary>
    public enum Status
    {
        Syncing,
        Open
    }
}
