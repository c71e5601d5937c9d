/*
 * Brings a table's incremental-data index in line with its definition: it checks the table exists,
 * reads current indexes, renames a legacy-named one, then keeps, drops and recreates, or creates
 * the desired index. All statements share one wrapped connection and timeout, and a duplicate-key
 * failure while building a unique index is rethrown as
 * IncrementalKeyColumnsContainDuplicatedValuesException.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Dorlavex.Constants.Sync;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Tables
{
    public class ItemIndexCreator
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private IWrappedSqlConnection SqlConnection { get; }
        private TimeSpan SqlTimeout { get; }

        public ItemIndexCreator(IWrappedSqlConnection sqlConnection, TimeSpan sqlTimeout)
        {
            SqlConnection = sqlConnection ?? throw new ArgumentNullException(nameof(sqlConnection));
            SqlTimeout = sqlTimeout;
        }

        public ItemIndexCreator(IWrappedSqlConnection sqlConnection) : this(sqlConnection, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout())
        {
        }

        /// <summary>
        /// Note: If the the the incremental index is not defined as the primary key and it is not a unique index and there are duplicate values contained
        /// in the incremental index, then we expect to NOT get an exception here.
        /// </summary>
        public void AlignIncrementalDataIndex(ITableDefinition tableDef)
        {
            IndexInformation desiredIndex = tableDef.IndexDefinition;

            // A missing table is only logged, never raised, so callers continue.
            if (!DoesTableExist(tableDef))
            {
                WarnTableDoesNotExist(tableDef);
                return;
            }
            var sw = Stopwatch.StartNew();
            var existingUserAndSystemIndexes = tableDef.GetExistingIndexes(SqlConnection, SqlTimeout);
            sw.Stop();
            // Only the metadata read is timed; above 30 seconds a warning suggests blocking by
            // other DDL.
            if (sw.Elapsed.TotalSeconds > 30)
                Logger.Warn("GetExistingIndexes took {elapsed}, it was potentially blocked by a long running DDL.", sw.Elapsed);

            // Transition old index, subsequent code then operates as if it were named with new convention
            var legacyIndex = existingUserAndSystemIndexes.SingleOrDefault(i => i.Name == tableDef.LegacyIncrementalIndexName);
            // The in-memory entry is renamed too, so the coverage, name and drop steps below see
            // the new name; SingleOrDefault throws if two indexes carry the legacy name.
            if (legacyIndex != null)
            {
                RenameIndex(tableDef);
                legacyIndex.Name = tableDef.IncrementalIndexName;
            }

            // Only exits when there are no indexes and none is wanted; existing indexes with a
            // None desired type still go through the checks below.
            if (!existingUserAndSystemIndexes.Any() && desiredIndex.Type == IndexType.None)
            {
                return;  // desired state has no indexes, so if there no existing then there is no need to go any further
            }

            // Equivalence ignores index names, so any existing index with the same uniqueness,
            // type, schema, object and column set counts as already providing the desired index.
            IndexInformation matchingCoverage = existingUserAndSystemIndexes.FirstOrDefault(existingIndex =>
                IndexCoverageEquivalent(existingIndex, desiredIndex));

            if (matchingCoverage != null)
            {
                // A differently named equivalent index is left alone and only logged, so no
                // duplicate standard index is created.
                if (matchingCoverage.Name != desiredIndex.Name)
                {
                    Logger.Warn(@"A non-standard index exists for {quotedSchemaAndTableName} with name {existingIndex.Name}. Skipping standard index creation.", tableDef.QuotedSchemaAndTableName);
                }
                return;   // existing index provides or better than required coverage
            }

            // No existing index covers the desired one here; one with the desired name on the same
            // object is dropped first so the create does not collide, while other indexes stay
            // beside the new one.
            if (existingUserAndSystemIndexes.Contains(desiredIndex, new IndexNameAndObjectEqualityComparer()))
            {
                // Safe to drop and re-add because name and object match that we are after. The above matchingCoverage did not match, so it must need changing.
                DropIndex(tableDef);
            }

            CreateIndex(desiredIndex, tableDef);
        }

        public void CreateIncrementalDataColumnIndex(ITableDefinition tableDefinition)
        {
            var indexInformation = tableDefinition.IndexDefinition;
            CreateIndex(indexInformation, tableDefinition);
        }

        private static void WarnTableDoesNotExist(ITableDefinition tableDef)
        {
            Logger.Warn("Index creation attempted for {quotedSchemaAndTableName} when table does not exist.", tableDef.QuotedSchemaAndTableName);
        }

        private bool IndexCoverageEquivalent(IndexInformation x, IndexInformation y)
        {
            return
                x.IsUnique == y.IsUnique &&
                x.Type == y.Type &&
                string.Equals(x.ObjectSchema, y.ObjectSchema) &&
                string.Equals(x.ObjectName, y.ObjectName) &&
                x.Columns.SetEquals(y.Columns);
        }

        /// <summary>
        /// A new IndexCreator is built per call on the shared connection; duplicate-key failures
        /// are translated, and any other SqlExecutionException is rethrown with throw; so its stack
        /// trace is kept.
        /// </summary>
        private void CreateIndex(IndexInformation indexInformation, ITableDefinition tableDefinition)
        {
            try
            {
                new IndexCreator(SqlConnection, SqlTimeout).Create(indexInformation);
            }
            catch (SqlExecutionException sqlExecutionException)
            {
                var maybeDuplicateValuesException = GetNewDuplicateValuesExceptionOrNone(sqlExecutionException, tableDefinition.IndexDefinition, tableDefinition);
                if (maybeDuplicateValuesException.HasValue)
                {
                    throw maybeDuplicateValuesException.Value;
                }
                throw;
            }
        }

        private CSharpFunctionalExtensions.Maybe<IncrementalKeyColumnsContainDuplicatedValuesException> GetNewDuplicateValuesExceptionOrNone(SqlExecutionException ex, IndexInformation indexInformation, ITableDefinition tableDefinition)
        {
            if (ex.SqlExceptionDetails.HasDuplicateKeyFoundInUniqueIndexCreation())
            {
                // Persisted tables are checked first, so the duplicates are blamed on existing
                // data, temp tables on inbound data, and any other definition is Unspecified; the
                // SQL message and original exception travel with the new exception.
                var dataOrigin = tableDefinition is IPersistedTable ? InvalidDataOrigin.ExistingData : tableDefinition is ITempTable ? InvalidDataOrigin.InboundData : InvalidDataOrigin.Unspecified;

                return new IncrementalKeyColumnsContainDuplicatedValuesException(dataOrigin, indexInformation.Columns.Select(col => (Dorlavex.ETL.SqlColumnName)col),
                    ex.SqlExceptionDetails.Message, ex);
            }

            return CSharpFunctionalExtensions.Maybe<IncrementalKeyColumnsContainDuplicatedValuesException>.None;
        }

        private bool DoesTableExist(ITableDefinition tableDef)
        {
            return SqlConnection.DoesTableExist(tableDef.TableName, tableDef.Schema, SqlTimeout);
        }

        private void DropIndex(ITableDefinition tableDef)
        {
            string quotedSchemaAndTableName = tableDef.QuotedSchemaAndTableName;
            // Drops by the definition's own index name, the same name the caller just found
            // present, in the form drop index schema.table.index with each part quoted.
            string quotedExistingIndexName = tableDef.IndexDefinition.Name.QuoteIdentifier();

            Logger.Info("Dropping existing index {quotedIndexName} for {quotedSchemaAndTableName}.", quotedExistingIndexName, quotedSchemaAndTableName);
            string command = "drop index " + quotedSchemaAndTableName + "." + quotedExistingIndexName;
            SqlConnection.ExecuteSqlCommand(command, SqlTimeout);
        }

        private void RenameIndex(ITableDefinition tableDef)
        {
            // sp_rename takes the old name as schema.table.index and the new bare index name, with
            // @objtype INDEX so the index rather than the table is renamed.
            SqlConnection.ExecuteStoredProcedure("sp_rename", 
                SqlTimeout, 
                ("@objname", tableDef.Schema + "." + tableDef.TableName + "." + tableDef.LegacyIncrementalIndexName), 
                ("@newname", tableDef.IncrementalIndexName), 
                ("@objtype", "INDEX"));
        }
    }
}
