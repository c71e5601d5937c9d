namespace Dorlavex.SharedModels.Sync
{
    /// <summary>
    /// How an item is to be loaded, as custom actions and staging actions pass it. The concrete
    /// type says which load it is; Dorlavex.Sync.Server turns it into an ETL ILoadTypeConfig with
    /// ToModel.
    /// </summary>
    public abstract class LoadTypeConfigDto
    {
    }
}
