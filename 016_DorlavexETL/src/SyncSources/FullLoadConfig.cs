namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// Each sync replaces all of the item's data; it carries no settings.
    /// </summary>
    public class FullLoadConfig : ILoadTypeConfig
    {
    }
}
