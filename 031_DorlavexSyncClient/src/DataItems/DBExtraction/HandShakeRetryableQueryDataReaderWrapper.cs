/*
 * Opens a connection, runs a data item's parameterised query, and keeps the resulting reader open
 * so its column metadata and rows can be read. GetColumnsMetadata creates the reader on its first
 * call, and EnclosedDataReader then exposes it. Failures are retried only when the inner exception
 * reports a pre-login handshake timeout, with a five minute wait between attempts. Dispose
 * releases the command, connection and reader together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.Extensions;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// Depends on DbConnection and DbCommand, and provides its own disposable pattern.
    /// It adds retry capability for DB pre-login handshake timeouts.
    /// </summary>
    internal class HandShakeRetryableQueryDataReaderWrapper : IDataReaderWrapper
    {
        private bool isDisposing;

        public HandShakeRetryableQueryDataReaderWrapper(ODBCQueryDataItem dataItem, IParametersProvider parametersProvider, ILogger logger)
        {
            DataItem = dataItem;
            ParametersProvider = parametersProvider;
            Logger = logger;
        }

        /// <summary>
        /// Null until GetColumnsMetadata has created the reader.
        /// </summary>
        public IDataReader EnclosedDataReader => DbDataReader;

        private ODBCQueryDataItem DataItem { get; }

        private DbCommand DbCommand { get; set; }

        private DbConnection DbConnection { get; set; }

        private DbDataReader DbDataReader { get; set; }

        private ILogger Logger { get; }

        private IParametersProvider ParametersProvider { get; }

        private bool ReaderCreated { get; set; }

        public List<Column> GetColumnsMetadata()
        {
            var msg = DataItem.Name == null
                ? "Getting columns metadata for item."
                : "Getting columns metadata for item '" + DataItem.GetOutputName(ParametersProvider) + "'.";
            Logger.Info(msg);

            // Later calls reuse the same reader, so metadata and rows come from a single
            // execution.
            if (!ReaderCreated)
                CreateReader();

            return new SyncDataTypedColumnsProvider().GetColumnsFromDataReader(DbDataReader)
                .Select(col => new Column{ Name = col.Name, Type = col.Type})
                .ToList();
        }

        private void CreateReader()
        {
            var connectionString = DataItem.DatabaseProperties.GetConnectionStringUsingParameters(ParametersProvider);

            // The connection string and query are built once, outside the retry loop, so every
            // attempt uses the same values.
            var querySqlWithParameters = DataItem.GetSubmittableQuery(ParametersProvider);

            // Pre-login handshake timeouts are retried.

            const int maxRetriesForHandshakeTimeouts = 5;
            var retries = 0;

            while (true)
                try
                {
                    DbConnection = DataItem.DBType.ConnectionForDatabase(connectionString);
                    DbConnection.Open();

                    DbCommand = querySqlWithParameters.CommandForConnection(DbConnection);
                    DbCommand.CommandTimeout = Dorlavex.Constants.Sync.Constants.DB_EXTRACT_QUERY_TIMEOUT; // 1 hour in seconds.

                    DbDataReader = DbCommand.ExecuteReader();
                    break;
                }
                catch (Exception ex)
                {
                    // Will dispose if attributes are not null.
                    DbCommand?.Dispose();
                    DbConnection?.Dispose();
                    DbDataReader?.Dispose();

                    // The fields are cleared so that a failed attempt leaves nothing behind and
                    // the next pass starts from scratch.
                    DbCommand = null;
                    DbConnection = null;
                    DbDataReader = null;

                    // Only the inner exception's lowercased message is checked, so an exception
                    // with no inner exception is never retried.
                    var message = ex?.InnerException?.Message?.ToLower();
                    var isPreLoginTimeout = message != null && message.Contains("timeout") && message.Contains("pre-login handshake");

                    // retries is checked before it is incremented, so at most five retries are
                    // made, six attempts in all. The sixth handshake timeout, or any other error,
                    // is rethrown with its original stack.
                    if (retries < maxRetriesForHandshakeTimeouts & isPreLoginTimeout)
                    {
                        var retryWaitPeriod = TimeSpan.FromMinutes(5);
                        Logger.Info($"Pre-login handshake timeout has occurred. " +
                                    $"Will attempt again in {retryWaitPeriod.TotalSeconds} seconds.");
                        // The wait blocks the calling thread for 300,000 ms, so five retries can
                        // add 25 minutes before the final failure.
                        Thread.Sleep(Convert.ToInt32(retryWaitPeriod.TotalMilliseconds));
                    }
                    else
                    {
                        throw;
                    }

                    retries++;
                }

            // Set only after a reader was obtained; this flag is what stops GetColumnsMetadata
            // from creating another one.
            ReaderCreated = true;
        }

        public void Dispose() => Dispose(true);

        private void Dispose(bool disposing)
        {
            // A second call does nothing, so the same objects are not disposed twice.
            if (!isDisposing)
            {
                if (disposing)
                {
                    DbCommand?.Dispose();
                    DbConnection?.Dispose();
                    DbDataReader?.Dispose();
                    ReaderCreated = false;
                }

                isDisposing = true;
            }
        }
    }
}
