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

        public string DestinationTableName
        {
            get => BulkCopy.DestinationTableName;
            set => BulkCopy.DestinationTableName = value;
        }

        public int BulkCopyTimeout
        {
            get => BulkCopy.BulkCopyTimeout;
            set => BulkCopy.BulkCopyTimeout = value;
        }

        public int BatchSize
        {
            get => BulkCopy.BatchSize;
            set => BulkCopy.BatchSize = value;
        }

        public void AddColumnMapping(string sourceColumn, string destinationColumn)
        {
            BulkCopy.ColumnMappings.Add(sourceColumn, destinationColumn);
        }

        public void WriteToServer(DataTable table) => BulkCopy.WriteToServer(table);

        public void WriteToServer(IDataReader reader) => BulkCopy.WriteToServer(reader);

        public void Dispose() => ((System.IDisposable)BulkCopy).Dispose();
    }
}
