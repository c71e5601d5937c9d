namespace Dorlavex.Sync.Server;

/// <summary>
/// How an item's data is loaded, as decided from its stored load settings.
/// </summary>
public enum LoadType
{
    Full,
    Snapshot,
    IncrementalByKey,
    IncrementalByRealTime,
    IncrementalByDate
}
