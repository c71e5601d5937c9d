using System;
using NLog;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.Server.ItemData.Statistics
{
    /// <summary>
    /// Figures about the rows a sync item's data source gives (its table, or a lens over it), read
    /// from the sync database when first asked for.
    /// </summary>
    public class DataSourceStatistics
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private DataSourceStatistics(ISyncItemDataSource dataSource, IWrappedDBConnection connection)
        {
            RowCount = new Lazy<int>(() => CountRows(dataSource, connection));
        }

        public static DataSourceStatistics Create(ISyncItemDataSource dataSource, IWrappedDBConnection connection) =>
            new DataSourceStatistics(dataSource, connection);

        /// <summary>
        /// The number of rows the data source gives; -1 when they can't be counted (the count is
        /// logged as a warning and the caller goes on without it).
        /// </summary>
        public Lazy<int> RowCount { get; }

        private static int CountRows(ISyncItemDataSource dataSource, IWrappedDBConnection connection)
        {
            var sql = $"SELECT count(*) FROM {dataSource.QueryTarget} as [item]";
            try
            {
                return connection.Integer(sql);
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to count the rows of {sql}.", sql);
                return -1;
            }
        }
    }
}
