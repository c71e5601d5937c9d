/*
 * Carries what creating an app-generated item needs: the data ID it links to, the item's name and
 * its expected columns, all set once in the constructor.
 */
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Abstractions.AppGeneratedItems;

namespace Dorlavex.Sync.DataLoad.AppGeneratedItem
{
    public class CreateAppGeneratedItemRequest
    {
        public CreateAppGeneratedItemRequest(AppGeneratedDataId appGeneratedDataId, SyncItemName name, ColumnDefinitionCollection columnDefinitions)
        {
            AppGeneratedDataId = appGeneratedDataId;
            Name = name;
            ColumnDefinitions = columnDefinitions;
        }

        public AppGeneratedDataId AppGeneratedDataId { get; }

        public SyncItemName Name { get; }

        public ColumnDefinitionCollection ColumnDefinitions { get; }
    }
}
