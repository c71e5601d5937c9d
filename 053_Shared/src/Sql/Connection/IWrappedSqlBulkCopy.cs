using System;
using System.Data;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// A bulk copy bound to a wrapped connection and its current transaction.
    /// </summary>
    public interface IWrappedSqlBulkCopy : IDisposable
    {
        string DestinationTableName { get; set; }
        int BulkCopyTimeout { get; set; }
        int BatchSize { get; set; }
        void AddColumnMapping(string sourceColumn, string destinationColumn);
        void WriteToServer(DataTable table);
        void WriteToServer(IDataReader reader);
    }
}
