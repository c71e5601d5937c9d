using Dorlavex.ETL.SyncSources;

namespace Dorlavex.Sync.DataLoad.AppGeneratedItem
{
    /// <summary>
    /// Creates and updates the sync items whose data the application generates (e.g. groupings).
    /// </summary>
    public interface IAppGeneratedItemService
    {
        AppGeneratedItem CreateAppGeneratedItem(SyncSourceId sourceId, CreateAppGeneratedItemRequest request);

        AppGeneratedItem UpdateAppGeneratedItem(SyncSourceId sourceId, SyncItemId itemId, UpdateAppGeneratedItemRequest request);
    }
}
