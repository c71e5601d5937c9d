/*
 * Reads the list of sync items from the sync schema and works out which ones can be selected from.
 * The item rows come from a fresh connection made by the factory. The per-view check and the
 * column lookup go through the cached wrapped connection instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Helpers.DatabaseBuild.SyncModels;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class SyncItemRepository : ISyncItemRepository
    {
        private IIsolatedReadUncommittedSyncSqlConnectionFactory     _connectionFactory;
        private ISyncSqlConnectionCache _connectionCache;

        public SyncItemRepository(
            ISyncSqlConnectionCache                        connectionCache,
            IIsolatedReadUncommittedSyncSqlConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
            _connectionCache = connectionCache;
        }

        public IEnumerable<SyncItem> GetSyncItems()
        {
            // The query template has schema placeholders, and both the plain and the quoted form
            // are filled with sync.
            var commandText = Sql.FindExistySyncItems.Replace("{{schema}}", "sync").Replace("{{quoted_schema}}", "sync".QuoteIdentifier());
            DataTable table;
            // The connection is disposed as soon as the table is read; the mapping below works on
            // the in-memory DataTable.
            using (var connection = _connectionFactory.CreateSqlConnection())
            {
                table = connection.LastDataTable(commandText, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
            }

            var items = table.AsEnumerable().Select(row => new SyncItem
                {
                    ItemID     = Convert.ToInt32(row["ID"]),
                    SourceID   = Convert.ToInt32(row["SourceID"]),
                    SourceName = Convert.ToString(row["SourceName"]),
                    ItemName   = Convert.ToString(row["ItemName"]),
                    ObjectName = Convert.ToString(row["ObjectName"]),
                    IsExisty   = Convert.ToBoolean(row["IsExisty"]),
                    IsView     = Convert.ToBoolean(row["IsView"]),
                }).ToList();

            // Tables count as selectable without any query, while each view costs one IsSelectable
            // call on the cached connection.
            foreach (var syncItem in items)
            {
                syncItem.IsSelectable = !syncItem.IsView || _connectionCache.WrappedSqlConnection.IsSelectable("sync", syncItem.ObjectName);
            }

            return items;
        }

        /// <summary>
        /// Re-reads and re-checks every item on each call, then filters.
        /// </summary>
        public IEnumerable<SyncItem> GetSelectableSyncItems() =>
            GetSyncItems().Where(i => i.IsSelectable).ToList();

        /// <summary>
        /// Schema and table name are passed as parameters with a 300-second timeout. The rows are
        /// mapped lazily, so the Select runs only when the caller enumerates.
        /// </summary>
        public IEnumerable<SyncItemMapping> GetSyncItemMappings(string tableName) => _connectionCache.WrappedSqlConnection.DataTable(
            "SELECT TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME FROM [INFORMATION_SCHEMA].[COLUMNS]WHERE [TABLE_SCHEMA] = @schemaName AND [TABLE_NAME] = @tableName;",
            TimeSpan.FromSeconds(300),
            new System.Data.SqlClient.SqlParameter("@schemaName", "sync"),
            new System.Data.SqlClient.SqlParameter("@tableName", tableName))
            .AsEnumerable()
            .Select(row => new SyncItemMapping()
            {
                TableSchema = Convert.ToString(row["TABLE_SCHEMA"]),
                TableName   = Convert.ToString(row["TABLE_NAME"]),
                ColumnName  = Convert.ToString(row["COLUMN_NAME"]),
            });
    }
}
