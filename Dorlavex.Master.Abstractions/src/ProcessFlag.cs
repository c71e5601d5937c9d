namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// Whether an upload session waits for processing; stored as text (ToStorage).
    /// </summary>
    public enum ProcessFlag
    {
        Pending
    }
}
