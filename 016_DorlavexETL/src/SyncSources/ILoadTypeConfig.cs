namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// How an item's data is loaded: <see cref="FullLoadConfig"/>, an incremental config
    /// (Incrementals) or a snapshot config (Snapshots). The concrete type is the load type.
    /// </summary>
    public interface ILoadTypeConfig
    {
    }
}
