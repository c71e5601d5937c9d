using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.SyncApi
{
    /// <summary>
    /// Posts real-time record batches to an item (api/items/{id}/records).
    /// </summary>
    public interface IRealTimeSyncApiClient
    {
        Task PostRealTimeUpdate(int itemID, ItemData realTimeUpdate);
    }
}
