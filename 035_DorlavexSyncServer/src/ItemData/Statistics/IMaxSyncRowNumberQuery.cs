using System;

namespace Dorlavex.Sync.Server.ItemData.Statistics
{
    /// <summary>
    /// The highest sync row number in a synced item's table.
    /// </summary>
    public interface IMaxSyncRowNumberQuery
    {
        int? GetValue(TimeSpan? timeout);
    }
}
