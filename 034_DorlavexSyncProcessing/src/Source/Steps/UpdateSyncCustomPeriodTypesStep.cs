/*
 * Reloads custom period data from the sync tables of items attached to a custom period type,
 * collecting failures instead of stopping. For each qualifying item it reads the column structure
 * and validates it through ISyncCustomPeriodTypeAPI. It then reads all rows and hands them to the
 * API. Every validation message, load failure and exception is gathered and submitted in one
 * failure report at the end.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Server;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Sync.Processing.Source.Steps
{
    public class UpdateSyncCustomPeriodTypesStep : Step
    {
        public UpdateSyncCustomPeriodTypesStep(ISyncCustomPeriodTypeAPI syncCustomPeriodTypeAPI,
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory, int currentSourceId, IDataPool dataPool)
        {
            SyncCustomPeriodTypeAPI = syncCustomPeriodTypeAPI;
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            CurrentSourceId = currentSourceId;
            DataPool = dataPool;
        }

        public override string Identifier { get; } = nameof(UpdateSyncCustomPeriodTypesStep);
        private ISyncCustomPeriodTypeAPI SyncCustomPeriodTypeAPI { get; }
        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private int CurrentSourceId { get; }
        private IDataPool DataPool { get; }

        protected override void StepImplementation()
        {
            var allSyncItems = DataPool.AllItems;
            var failedItems = new List<string>();

            foreach (var syncItem in allSyncItems)
            {
                // Views are processed whatever their SourceID, so views of other sources are
                // included along with this source's own items.
                if (syncItem.SourceID == CurrentSourceId || syncItem.IsView)
                {
                    try
                    {
                        // Items with no custom period type are skipped before any SQL is run.
                        if (!SyncCustomPeriodTypeAPI.IsItemAttachedToCustomPeriodType(syncItem.SourceName, syncItem.ItemName))
                        {
                            continue;
                        }

                        DataTable dataTable;

                        using (var sqlConnection = SyncSqlConnectionFactory.CreateSqlConnection())
                        {
                            // "select top 0" returns no rows but fills dataTable.Columns, so the
                            // structure can be validated before the data is read.
                            dataTable = sqlConnection.DataTable(
                                "select top 0 " + Shared.Utilities.GetPublicColumnNames(sqlConnection.GetUnderlyingConnection(), syncItem.ItemObjectName) + " " +
                                $"from {Shared.Sql.Identifier.Create("sync")}.{Shared.Sql.Identifier.Create(syncItem.ItemObjectName)}");

                            var validationMessages = SyncCustomPeriodTypeAPI.GetValidationMessagesForSyncItemStructure(dataTable.Columns);

                            // A structure failure records one message joining all validation
                            // messages and skips the item; continue inside the using still
                            // disposes the connection.
                            if (validationMessages.Any())
                            {
                                var failureMessage = "Failed to update custom period types " +
                                                     $"associated with source '{syncItem.SourceName}' and item '{syncItem.ItemName}'.{Environment.NewLine}" +
                                                     $"{string.Join(Environment.NewLine, validationMessages)}";

                                failedItems.Add(failureMessage);

                                continue;
                            }

                            // Same public column list as the structure query, now returning every
                            // row.
                            dataTable = sqlConnection.DataTable(
                                "select " + Shared.Utilities.GetPublicColumnNames(sqlConnection.GetUnderlyingConnection(), syncItem.ItemObjectName) + " " +
                                $"from {Shared.Sql.Identifier.Create("sync")}.{Shared.Sql.Identifier.Create(syncItem.ItemObjectName)}");

                        }

                        // Runs after the connection is disposed, working from the rows held in the
                        // DataTable. Returned failure messages are appended to the list, not
                        // thrown.
                        var updateFailureMessages = SyncCustomPeriodTypeAPI.FailSafeLoadCustomPeriodsWithValidation(syncItem.SourceName, syncItem.ItemName, dataTable.Rows);

                        failedItems.AddRange(updateFailureMessages);
                    }
                    catch (Exception ex)
                    {
                        // An exception for one item is recorded as its message, and the loop moves
                        // on to the next item.
                        failedItems.Add(ex.GetMessage());
                    }
                }
            }

            // Submitted once after the loop, even when the list is empty.
            SyncCustomPeriodTypeAPI.SubmitFailureReport(failedItems);
        }
    }
}
