using System;
using System.Data;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// A bulk copy bound to a wrapped connection and its current transaction.
    /// </summary>
    public interface IWrappedSqlBulkCopy : IDisposable
    {
        void SetDestinationTableName(string destinationTableName);
        void SetTimeout(TimeSpan timeout);

        /// <summary>
        /// Streams rows from an <see cref="IDataReader"/> instead of buffering them first.
        /// </summary>
        void SetEnableStreaming(bool enableStreaming);

        void AddColumnMapping(string sourceColumn, string destinationColumn);
        void WriteToServer(DataTable table);
        void WriteToServer(IDataReader reader);
    }
}
