/*
 * Reports the sync database's name and its size in megabytes. It runs one scalar query over SQL
 * Server catalog views through the connection taken from the sync connection cache. The connection
 * is obtained on each call and disposed when GetSize returns.
 */
using Shared.Sql.Connection;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseUsage
{
    /// <summary>
    /// Calculates the size of the sync database in megabytes from the pages
    /// allocated to its user tables.
    /// </summary>
    public class SyncDatabaseSizeCalculator : ISyncDatabaseSizeCalculator
    {
        /// <summary>
        /// Sums the pages allocated to every index and partition of non-shipped user tables. It
        /// multiplies by 8 to get kilobytes, then divides by 1024 and rounds to two decimals. For
        /// example, 1,280 pages gives 10,240 KB, which is 10.00 MB.
        /// </summary>
        private const string TOTAL_SIZE_QUERY =
        @"SELECT CAST(ROUND((SUM(TableSizes.TotalSpaceKB) / 1024.00), 2) AS NUMERIC(36, 2)) AS TotalSpaceMB FROM (
                SELECT
                    SUM(a.total_pages) * 8 AS TotalSpaceKB
                FROM
                    sys.tables t
                INNER JOIN
                    sys.indexes i ON t.OBJECT_ID = i.object_id
                INNER JOIN
                    sys.partitions p ON i.object_id = p.OBJECT_ID AND i.index_id = p.index_id
                INNER JOIN
                    sys.allocation_units a ON p.partition_id = a.container_id
                LEFT OUTER JOIN
                    sys.schemas s ON t.schema_id = s.schema_id
                WHERE
                    t.NAME NOT LIKE 'dt%'
                    AND t.is_ms_shipped = 0
                    AND i.OBJECT_ID > 255
            ) AS TableSizes";

        public SyncDatabaseSizeCalculator(ISyncSqlConnectionCache syncSqlConnectionCache)
        {
            this.SyncSqlConnectionCache = syncSqlConnectionCache;
        }

        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }

        /// <summary>
        /// The scalar result is cast directly to decimal, which matches the NUMERIC(36, 2) column
        /// that the query returns.
        /// </summary>
        public DatabaseSizeDetails GetSize()
        {
            using var dbConnection = SyncSqlConnectionCache.WrappedSqlConnection;

            return new DatabaseSizeDetails
            {
                DatabaseName = dbConnection.DatabaseName,
                SizeInMegabytes = (decimal)dbConnection.ExecuteScalar(TOTAL_SIZE_QUERY)
            };
        }
    }
}
