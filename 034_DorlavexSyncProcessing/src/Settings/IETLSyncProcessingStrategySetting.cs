namespace Dorlavex.Sync.Processing.Settings
{
    /// <summary>
    /// The global setting that chooses how synced sources are processed.
    /// </summary>
    public interface IETLSyncProcessingStrategySetting
    {
        SyncProcessingStrategy TypedValue { get; }
    }
}
