/*
 * Reads the column layout of a server-side table or view and splits it into columns kept for the
 * sync session and columns dropped with a recorded reason. The base class calls
 * GetValidatedColumns once, lazily. The columns come from a data reader, pass through
 * ValidatedSessionColumns and then the server-side decorator, which assigns each invalid column
 * its action before the loop below sorts it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.Extensions;
using Shared.Sql;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    public class DbObjectBasedSessionColumnsProvider : SessionColumnsProvider
    {
        public DbObjectBasedSessionColumnsProvider
        (
            Identifier schema,
            Identifier objectName,
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            ISyncDataTypedColumnsProvider syncDataTypedColumnsProvider
        )
        {
            Schema = schema;
            ObjectName = objectName;
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            SyncDataTypedColumnsProvider = syncDataTypedColumnsProvider;
        }

        private Identifier Schema { get; }
        private Identifier ObjectName { get; }
        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private ISyncDataTypedColumnsProvider SyncDataTypedColumnsProvider { get; }

        protected override (IReadOnlyList<IColumnContract> ValidSessionColumns, IEnumerable<InvalidColumnInfo> InvalidColumnInfo) GetValidatedColumns()
        {
            // "top 0" makes the server return no rows but the full result-set shape, which is all
            // the typed-columns provider needs.
            var query = $"select top 0 * from {Schema}.{ObjectName}";

            // Create SqlDataReader from which we can access basic schema data about the composite columns in the table/view
            List<IColumnContract> columns;
            using (var dbConnection = SyncSqlConnectionFactory.CreateSqlConnection())
            using (var dbCommand = dbConnection.CreateSqlCommand(query))
            using (var columnReader = dbCommand.ExecuteReader())
            {
                // The list is materialized inside the using block because the reader and
                // connection are disposed on leaving it.
                columns = SyncDataTypedColumnsProvider.GetColumnsFromDataReader(columnReader).Cast<IColumnContract>().ToList();
            }

            var validatedSessionColumns = new List<IColumnContract>();
            var invalidColumnInfo = new List<InvalidColumnInfo>();

            // The decorator is lazy: each column's action is set only as the foreach pulls that
            // column, so the action has to be read inside this loop.
            var validatedColumnInfo = new InvalidColumnActionDecoratorForServerSideDbObject(
                new ValidatedSessionColumns(columns));

            foreach (var columnInfo in validatedColumnInfo)
            {
                if (columnInfo.InvalidColumnInfo.HasNoValue)
                {
                    validatedSessionColumns.Add(columnInfo.ColumnContract);
                    continue;
                }

                var columnInfoValue = columnInfo.InvalidColumnInfo.GetValueOrThrow();

                // Retain keeps an invalid column in the session without reporting it; Omit drops
                // it from the session and reports it. Any other action stops the load with an
                // exception.
                switch (columnInfoValue.InvalidColumnAction)
                {
                    case InvalidColumnAction.Retain:
                        validatedSessionColumns.Add(columnInfo.ColumnContract);
                        break;
                    case InvalidColumnAction.Omit:
                        invalidColumnInfo.Add(columnInfoValue);
                        break;
                    default:
                        throw new System.NotImplementedException($"Action '{columnInfoValue.InvalidColumnAction}' is not supported when sync'ing from a server-side DB object.");
                }
            }

            return (validatedSessionColumns, invalidColumnInfo);
        }
    }
}
