/*
 * Immutable holder for one app-generated sync item: the constructor stores the item id, source id,
 * app-generated data id, name and column definitions, and each is exposed only through a get-only
 * property, so none can be reassigned after construction.
 */
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Abstractions.AppGeneratedItems;

namespace Dorlavex.Sync.DataLoad.AppGeneratedItem
{
    public class AppGeneratedItem
    {
        public AppGeneratedItem(SyncItemId id, SyncSourceId sourceId, AppGeneratedDataId appGeneratedDataId, SyncItemName name, ColumnDefinitionCollection columnDefinitions)
        {
            Id = id;
            SourceId = sourceId;
            AppGeneratedDataId = appGeneratedDataId;
            Name = name;
            ColumnDefinitions = columnDefinitions;
        }

        public SyncItemId Id { get; }

        public SyncSourceId SourceId { get; }

        public AppGeneratedDataId AppGeneratedDataId { get; }

        public SyncItemName Name { get; }

        public ColumnDefinitionCollection ColumnDefinitions { get; }
    }
}
