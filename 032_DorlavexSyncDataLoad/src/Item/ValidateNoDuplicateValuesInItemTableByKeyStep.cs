/*
 * Checks the rows already in the persisted item table for duplicate values across the incremental
 * key columns, and throws if any are found.
 */
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Item
{
    internal class ValidateNoDuplicateValuesInItemTableByKeyStep : Step
    {
        public ValidateNoDuplicateValuesInItemTableByKeyStep(
            IWrappedSqlConnection dbConnection,
            IncrementalByKeyOrRealTimeConfig incrementalByKeyOrRealTimeConfig,
            IPersistedTable persistedTable)
        {
            DbConnection = dbConnection;
            IncrementalByKeyOrRealTimeConfig = incrementalByKeyOrRealTimeConfig;
            PersistedTable = persistedTable;
        }

        public override string Identifier => "ValidateNoDuplicateValuesInItemTableByKeyStep";

        private IWrappedSqlConnection DbConnection { get; }
        private IncrementalByKeyOrRealTimeConfig IncrementalByKeyOrRealTimeConfig { get; }
        private IPersistedTable PersistedTable { get; }

        protected override void StepImplementation()
        {
            // When the item table does not yet exist in the sync schema there are no existing rows
            // to check, so the step ends without error.
            if (!DbConnection.DoesTableExist(PersistedTable.TableName, "sync"))
            {
                return;
            }

            var incrementalKeyColumns = IncrementalByKeyOrRealTimeConfig.IncrementalKeyColumnNames;

            var itemTableHasDuplicateValuesInKeyColumns =
                TableUtilities.TableHasDuplicateValuesByKey(DbConnection, PersistedTable.QuotedSchemaAndTableName, incrementalKeyColumns.AsValues());

            if (itemTableHasDuplicateValuesInKeyColumns)
            {
                // ExistingData marks the duplicates as already present in the item table, unlike
                // the temp-table check, which reports InboundData.
                throw new IncrementalKeyColumnsContainDuplicatedValuesException(InvalidDataOrigin.ExistingData, incrementalKeyColumns);
            }
        }
    }
}
