using System;
using Shared.Sql;
using Shared.Sql.Connection;
using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Sync.Server.ItemData.Statistics
{
    /// <summary>
    /// Reads the highest SyncRowNumber of an item's table in the sync schema: null when the table
    /// has no rows. Rows loaded later get higher numbers, so it marks where new rows begin.
    /// </summary>
    public class MaxSyncRowNumberQuery : IMaxSyncRowNumberQuery
    {
        public MaxSyncRowNumberQuery(string objectName, IWrappedDBConnection connection)
        {
            Sql = $"select max([{SYNC_ROW_NUMBER_COLUMN_NAME}]) from {Identifier.Create(TRANSFERRED_ITEMS_SCHEMA)}.{Identifier.Create(objectName)}";
            Connection = connection;
        }

        private string Sql { get; }

        private IWrappedDBConnection Connection { get; }

        public static IMaxSyncRowNumberQuery FactoryCreate(string objectName, IWrappedSqlConnection connection) =>
            new MaxSyncRowNumberQuery(objectName, connection);

        public int? GetValue(TimeSpan? timeout) => ToNullableInt(Connection.ExecuteScalar(Sql, timeout));

        /// <summary>
        /// 0 when the table has no rows or can't be read yet (an item's first load creates it).
        /// </summary>
        public int TryGetValue()
        {
            try
            {
                return ToNullableInt(Connection.ExecuteScalar(Sql)) ?? 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static int? ToNullableInt(object value) =>
            value == null || value is DBNull ? (int?)null : Convert.ToInt32(value);
    }
}
