namespace Dorlavex.Sync.Processing.Settings
{
    /// <summary>
    /// Specifies which processing strategy is to be applied when processing source items.
    /// </summary>
    public enum SyncProcessingStrategy
    {
        /// <summary>
        /// How source items are processed.
        /// </summary>
        Classic,
        Deferred_BlockOnItem,
        Deferred_BlockOnSource,
        Deferred_NoBlocking,
        Comparative,
        Default = Classic,
        None = Classic,
        Standard = Classic,
        Coordinated = Classic,
        FIFO = Classic
    }
}
