namespace Dorlavex.SharedModels.Sync
{
    /// <summary>
    /// A full load: every sync replaces the item's data.
    /// </summary>
    public class LoadTypeFullConfigDto : LoadTypeConfigDto
    {
    }
}
