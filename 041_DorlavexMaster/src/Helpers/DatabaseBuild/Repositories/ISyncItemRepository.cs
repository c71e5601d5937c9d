using System.Collections.Generic;
using Dorlavex.Master.Helpers.DatabaseBuild.SyncModels;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    /// <summary>The Sync item repository.</summary>
    public interface ISyncItemRepository
    {
        /// <summary>
        /// Gets all the sync items.
        /// </summary>
        IEnumerable<SyncItem> GetSyncItems();

        /// <summary>
        /// Gets all the selectable sync items.
        /// </summary>
        IEnumerable<SyncItem> GetSelectableSyncItems();

        /// <summary>
        /// Gets the sync mappings for an item
        /// </summary>
        /// <param name="tableName">The sync item table name</param>
        IEnumerable<SyncItemMapping> GetSyncItemMappings(string tableName);
    }
}
