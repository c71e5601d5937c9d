/*
 * Adapts SqlBulkCopy to IWrappedSqlBulkCopy. The constructor binds it to a connection, its options
 * and a transaction, and each member forwards to the matching SqlBulkCopy setting or call.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Shared.Sql.Connection
{
    public class WrappedSqlBulkCopy : IWrappedSqlBulkCopy
    {
        public WrappedSqlBulkCopy(SqlConnection connection, SqlBulkCopyOptions options, SqlTransaction transaction)
        {
            BulkCopy = new SqlBulkCopy(connection, options, transaction);
        }

        private SqlBulkCopy BulkCopy { get; }

        public void SetDestinationTableName(string destinationTableName) => BulkCopy.DestinationTableName = destinationTableName;

        /// <summary>
        /// Uses the command-timeout rounding, so 0.3 s becomes 1 second rather than 0, which
        /// SqlBulkCopy reads as no limit.
        /// </summary>
        public void SetTimeout(TimeSpan timeout) => BulkCopy.BulkCopyTimeout = WrappedSqlConnection.ToCommandTimeout(timeout);

        public void SetEnableStreaming(bool enableStreaming) => BulkCopy.EnableStreaming = enableStreaming;

        public void AddColumnMapping(string sourceColumn, string destinationColumn) => BulkCopy.ColumnMappings.Add(sourceColumn, destinationColumn);

        public void WriteToServer(DataTable table) => BulkCopy.WriteToServer(table);

        public void WriteToServer(IDataReader reader) => BulkCopy.WriteToServer(reader);

        public void Dispose() => ((IDisposable)BulkCopy).Dispose();
    }
}
