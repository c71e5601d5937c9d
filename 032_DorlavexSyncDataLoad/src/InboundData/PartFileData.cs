/*
 * Stages data that arrives as a sequence of data readers, one per part, by streaming each reader
 * in turn into the session's temp table through a single bulk copy helper opened with table lock
 * and trigger firing.
 */
using Dorlavex.Sync.Entities;
using System;
using System.Collections.Generic;
using Dorlavex.Constants.Sync;
using Shared.Sql.Connection;
using System.Data.SqlClient;
using System.Data;

namespace Dorlavex.Sync.DataLoad.InboundData
{
    public class PartFileData : AbstractInboundData
    {
        public PartFileData(
            DataLoadSession dataLoadSession,
            IEnumerable<IDataReader> partsDataReaders) : base(dataLoadSession)
        {
            PartsDataReaders = partsDataReaders;
        }

        private IEnumerable<IDataReader> PartsDataReaders { get; }

        protected override void ImplementationSpecificStaging(
            ISyncSqlConnectionCache sqlConnectionCache, ShortCircuitEvaluator shortCircuitEvaluator)
        {
            var item = DataLoadSession.Item;

            using (var bulkCopyHelper = sqlConnectionCache.WrappedSqlConnection
                .CreateBulkCopy(
                    SqlBulkCopyOptions.TableLock | SqlBulkCopyOptions.FireTriggers
                ))
            {
                bulkCopyHelper.SetDestinationTableName(DataLoadSession.TempTableDef.QuotedSchemaAndTableName);
                // The timeout and streaming settings apply to every part, since the same helper is
                // reused for each reader.
                bulkCopyHelper.SetTimeout(TimeSpan.FromMinutes(2));
                bulkCopyHelper.SetEnableStreaming(true);

                //Copy data
                foreach (var partDataReader in PartsDataReaders)
                {
                    using (partDataReader)
                    {
                        // Checked before each part; when the evaluator has tripped for this item's
                        // log id the method returns normally, leaving parts already written in the
                        // temp table, and the base class still records staging as done.
                        if (shortCircuitEvaluator.HasTripped(DataLoadSession.ItemLogId)) return;
                        try
                        {
                            bulkCopyHelper.WriteToServer(partDataReader);
                        }
                        catch (SqlException ex) when (ex.Number == 1946)
                        {
                            // SQL error 1946 is rethrown with a message naming the item; any other
                            // error propagates unchanged.
                            throw new Exception($"Unable to insert into temp table for item '{item.Name}' due to one or more rows exceeding the supported index entry length.", ex);
                        }
                    }

                }
            }
        }
    }
}
