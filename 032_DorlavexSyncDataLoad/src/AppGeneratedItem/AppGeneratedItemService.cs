/*
 * Creates and updates app-generated sync items. Each path loads or builds the EFItem, replaces its
 * columns through SetColumns and saves through ISyncEntities; only after that does it drop and
 * recreate the item's table in the transferred-items schema, on a connection from the factory.
 * ToModel maps the saved entity back to an AppGeneratedItem. Create looks up the source first;
 * update looks up the item within that source.
 */
using System.Linq;
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Abstractions.AppGeneratedItems;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Shared.Exceptions;
using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Sync.DataLoad.AppGeneratedItem
{
    /// <summary>
    /// Keeps an app-generated item's sync.Item row, its sync.Column rows and its item table in step
    /// with the requested columns. The table is made empty; the pre-build hydration fills it from the
    /// app-generated data, so an updated item is marked as never synced.
    /// </summary>
    public class AppGeneratedItemService : IAppGeneratedItemService
    {
        private readonly ISyncEntities _syncEntities;
        private readonly IIsolatedReadCommittedSyncSqlConnectionFactory _connectionFactory;
        private readonly Constants.ETL.DataCompressionType _dataCompressionType;

        public AppGeneratedItemService(ISyncEntities syncEntities, IIsolatedReadCommittedSyncSqlConnectionFactory connectionFactory, Constants.ETL.DataCompressionType dataCompressionType)
        {
            _syncEntities = syncEntities;
            _connectionFactory = connectionFactory;
            _dataCompressionType = dataCompressionType;
        }

        public AppGeneratedItem CreateAppGeneratedItem(SyncSourceId sourceId, CreateAppGeneratedItemRequest request)
        {
            // An unknown source ID throws NotFoundException before anything is added.
            var source = _syncEntities.EFSources.FirstOrDefault(s => s.ID == sourceId.Value)
                         ?? throw new NotFoundException(typeof(EFSource), sourceId.Value.ToString());

            var item = new EFItem
            {
                SourceID = source.ID,
                Source = source,
                Name = request.Name.Value,
                AppGeneratedDataId = request.AppGeneratedDataId.Value,
            };
            SetColumns(item, request.ColumnDefinitions);
            _syncEntities.EFItems.Add(item);
            // The entity changes are saved before the table is touched, so if dropping or creating
            // the table fails, the saved item and its columns remain.
            _syncEntities.SaveChanges();

            RecreateItemTable(item);
            return ToModel(item);
        }

        public AppGeneratedItem UpdateAppGeneratedItem(SyncSourceId sourceId, SyncItemId itemId, UpdateAppGeneratedItemRequest request)
        {
            // The item must belong to the given source and must have an AppGeneratedDataId; an
            // ordinary item, or one from another source, gives NotFoundException.
            var item = _syncEntities.EFItems.FirstOrDefault(i => i.ID == itemId.Value && i.SourceID == sourceId.Value && i.AppGeneratedDataId != null)
                       ?? throw new NotFoundException(typeof(EFItem), itemId.Value.ToString());

            item.AppGeneratedDataId = request.AppGeneratedDataId.Value;
            // ToList takes a copy first, so removing columns does not change the collection being
            // enumerated.
            foreach (var column in item.Columns.ToList())
            {
                _syncEntities.Columns.Remove(column);
            }
            SetColumns(item, request.ColumnDefinitions);
            item.LastSyncProcess = null;
            _syncEntities.SaveChanges();

            RecreateItemTable(item);
            return ToModel(item);
        }

        private static void SetColumns(EFItem item, ColumnDefinitionCollection columnDefinitions)
        {
            // Columns keep the order of the request and each points back to the item; an empty
            // collection leaves the item with no columns.
            item.Columns = columnDefinitions
                .Select(definition => new Dorlavex.Sync.Entities.Column { Name = definition.Name.Value, Type = definition.Type.Value, Item = item })
                .ToList();
        }

        private void RecreateItemTable(EFItem item)
        {
            var table = new PersistedTable(item, false, _dataCompressionType, item.Columns.ToList());
            using (var connection = _connectionFactory.CreateSqlConnection())
            {
                // Dropping before creating means every row already in the table is lost, so the
                // item's earlier synced data is gone.
                connection.DropTable(table.TableName, TRANSFERRED_ITEMS_SCHEMA);
                connection.CreateTable(table.TableName, table.ColumnDefinitionsForTableCreation, TRANSFERRED_ITEMS_SCHEMA);
            }
        }

        /// <summary>
        /// Both callers set AppGeneratedDataId before this point, so .Value reads a set value.
        /// </summary>
        private static AppGeneratedItem ToModel(EFItem item) =>
            new AppGeneratedItem(
                SyncItemId.From(item.ID),
                SyncSourceId.From(item.SourceID),
                AppGeneratedDataId.From(item.AppGeneratedDataId.Value),
                SyncItemName.From(item.Name),
                new ColumnDefinitionCollection(item.Columns.Select(column => new ColumnDefinition(SqlColumnName.From(column.Name), SyncDataType.From(column.Type)))));
    }
}
