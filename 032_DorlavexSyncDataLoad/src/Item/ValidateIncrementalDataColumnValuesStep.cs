/*
 * Checks the incoming rows in a temp table against the rules of an incremental load. The two
 * public constructors choose which checks apply. A key-based or real-time config supplies the key
 * columns; it requires the no-duplicate check unless key indexing is in use, and the null-or-blank
 * check only when there is a single key column. A date-based config uses its date column, always
 * requires the null-or-blank check and never the duplicate check. StepImplementation runs the
 * chosen checks in that order and throws on the first failure.
 */
using Dorlavex.Constants.Sync;
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.FluentSql.Expression;
using Shared.Extensions;
using Shared.Sql.Connection;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Sync.DataLoad.Item
{
    internal class ValidateIncrementalDataColumnValuesStep : Step
    {
        public ValidateIncrementalDataColumnValuesStep(
            IWrappedSqlConnection dbConnection,
            IncrementalByKeyOrRealTimeConfig incrementalByKeyOrRealTimeConfig,
            ITempTable tempTableDef,
            bool isIncrementalByKeyIndexingInUse) : this(dbConnection, tempTableDef)
        {
            IncrementalDataColumnNames = incrementalByKeyOrRealTimeConfig.IncrementalKeyColumnNames;
            IsDuplicateValuesInTempTableByKeyCheckRequired = !isIncrementalByKeyIndexingInUse;
            // With two key columns the count is 2, so only the duplicate check can run; Single()
            // later relies on this count being exactly one.
            IsNoNullOrEmptyValuesInSingleIncrementalDataColumnCheckRequired = IncrementalDataColumnNames.Count() == 1;
        }

        public ValidateIncrementalDataColumnValuesStep(
            IWrappedSqlConnection dbConnection,
            IncrementalByDateConfig incrementalByDateConfig,
            ITempTable tempTableDef) : this(dbConnection, tempTableDef)
        {
            IncrementalDataColumnNames = new[] { incrementalByDateConfig.DateColumnName };
            IsNoNullOrEmptyValuesInSingleIncrementalDataColumnCheckRequired = true;
        }

        /// <summary>
        /// Shared setup that leaves both flags false and the column list null, so it is reached
        /// only through the public constructors.
        /// </summary>
        private ValidateIncrementalDataColumnValuesStep(IWrappedSqlConnection dbConnection, ITempTable tempTableDef)
        {
            DbConnection = dbConnection;
            TempTableDef = tempTableDef;
        }

        public override string Identifier => "ValidateIncrementalDataColumnValuesStep";

        private IWrappedSqlConnection DbConnection { get; }
        private IEnumerable<SqlColumnName> IncrementalDataColumnNames { get; }
        private ITempTable TempTableDef { get; }
        private bool IsNoNullOrEmptyValuesInSingleIncrementalDataColumnCheckRequired { get; }
        private bool IsDuplicateValuesInTempTableByKeyCheckRequired { get; }

        protected override void StepImplementation()
        {
            if (IsNoNullOrEmptyValuesInSingleIncrementalDataColumnCheckRequired)
            {
                ValidateNoNullOrEmptyValuesInSingleIncrementalDataColumn();
            }
            if (IsDuplicateValuesInTempTableByKeyCheckRequired)
            {
                ValidateNoDuplicateValuesInTempTableByKey();
            }
        }

        private void ValidateNoNullOrEmptyValuesInSingleIncrementalDataColumn()
        {
            var incrementalDataColumnName = IncrementalDataColumnNames.Single();
            var incrementalDataColumnNameExpression = incrementalDataColumnName.ToIdentifier();
            // ltrim makes whitespace-only values compare equal to an empty string, so they count
            // as blank too.
            var incrementalDataColumnHasNullOrBlankValuesSql = $"select convert(bit, count(*)) from {TempTableDef.QuotedSchemaAndTableName} where {incrementalDataColumnNameExpression} is NULL or ltrim({incrementalDataColumnNameExpression}) = ''";

            // Converting the count to bit turns any nonzero count into 1: 37 bad rows give 1 and
            // true, while no bad rows give 0 and false.
            var hasNullOrEmptyValuesInIncrementalDataColumn = DbConnection.Boolean(incrementalDataColumnHasNullOrBlankValuesSql, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());

            if (hasNullOrEmptyValuesInIncrementalDataColumn)
            {
                // InboundData marks the problem as coming from the newly staged rows rather than
                // from the existing item table.
                throw new SingleIncrementalDataColumnContainsBlankOrNullException(InvalidDataOrigin.InboundData, incrementalDataColumnName);
            }
        }

        private void ValidateNoDuplicateValuesInTempTableByKey()
        {
            var tempTableHasDuplicateValuesInKeyColumns =
                TableUtilities.TableHasDuplicateValuesByKey(DbConnection, TempTableDef.QuotedSchemaAndTableName, IncrementalDataColumnNames.AsValues());

            if (tempTableHasDuplicateValuesInKeyColumns)
            {
                throw new IncrementalKeyColumnsContainDuplicatedValuesException(InvalidDataOrigin.InboundData, IncrementalDataColumnNames);
            }
        }
    }
}
