/*
 * Gives custom actions item-level sync operations on a source: creating or configuring items,
 * opening and closing sync sessions, and loading data as appends, incremental updates by date or
 * key, snapshots, or uploaded files. Most data methods resolve the item from the source and item
 * names through the interim item repository, write a log line against the source, and hand the
 * work to Sync.MasterContext. StartWithTransaction opens a dedicated connection with a transaction
 * and keys it by item ID in a dictionary. Append, clear and increment calls for that item then
 * reuse that connection. End commits it, while Fail and Delete dispose it without committing. The
 * transactional order is therefore StartWithTransaction, then data calls, then End or Fail, with
 * Dispose releasing any connections still held.
 */
using Dorlavex.Master.Helpers.HTTP;
using Dorlavex.Master.SyncSources;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Server.Exceptions;
using Dorlavex.Sync.Server.MappingExtensions;
using Dorlavex.Sync.Server.Services;
using Dorlavex.SharedModels.CustomActions;
using Dorlavex.SharedModels.Sync;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Configuration;
using Shared.Sql.Connection;
using Dorlavex.Sync.Server;
using Shared.Exceptions;
using Shared.Extensions;
using Dorlavex.ETL.SyncSources;
using Shared;
using System;
using static Dorlavex.ETL.SyncSources.SyncItemStandard;
using System.IO;
using Dorlavex.ETL;
using TimeZoneConverter;

namespace Dorlavex.Master.Helpers.CustomAction
{
    public class SyncItemsAPI : ISyncItemsAPI, IDisposable
    {
        /// <summary>
        /// Holds at most one connection per item ID. An entry is added only by StartWithTransaction
        /// and removed by End, Fail or Delete. Dispose disposes the remaining values but leaves
        /// their entries in the dictionary.
        /// </summary>
        private Dictionary<int, WrappedSqlConnection> ItemIDToSeparateWrappedConnectionWithTransaction { get; } = new Dictionary<int, WrappedSqlConnection>();

        /// <summary>
        /// The repositories are only read from or saved to; none are disposed here.
        /// willDataBeModifiedOutsideApi defaults to false and is forwarded unchanged to every
        /// append, increment and snapshot call.
        /// </summary>
        public SyncItemsAPI(SyncAPI sync, ISyncSourceRepository syncSourceRepository, IInterimItemRepository interimItemRepository, IInterimSourceRepository interimSourceRepository, bool willDataBeModifiedOutsideApi = false)
        {
            Sync = sync;
            SyncSourceRepository = syncSourceRepository;
            InterimItemRepository = interimItemRepository;
            InterimSourceRepository = interimSourceRepository;
            WillDataBeModifiedOutsideApi = willDataBeModifiedOutsideApi;
        }

        public SyncAPI Sync { get; }

        private ISyncSourceRepository SyncSourceRepository { get; }

        private IInterimItemRepository InterimItemRepository { get; }

        private IInterimSourceRepository InterimSourceRepository { get; }

        private bool WillDataBeModifiedOutsideApi { get; }

        /// <summary>
        /// Passes pruneInvalidColumns as false. A table with no columns is therefore skipped with a
        /// log line, while a table with columns but no rows is still appended.
        /// </summary>
        public void AppendData(string sourceName, string itemName, DataTable dataTable)
        {
            AppendDataIfColumnsPresent(sourceName, itemName, dataTable);
        }

        public void AppendData<T>(string sourceName, string itemName, IEnumerable<T> objects)
        {
            // For an empty sequence, only the log line is written. The item is never looked up in
            // that case, so an unknown item name goes unnoticed.
            if (objects.Any())
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Adding {objects.Count()} rows to item '{itemName}'.");
                Sync.MasterContext.Items.AppendData(item.ID, objects, WillDataBeModifiedOutsideApi, GetSeparateWrappedConnectionWithTransactionIfExists(item.ID));
            }
            else
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"No data was appended to item '{itemName}' as there were no records returned.");
            }
        }

        /// <summary>
        /// Differs from the DataTable overload in two ways. The response is shaped by the item's
        /// existing columns, and columns the item does not have may be pruned, because true is
        /// passed for pruneInvalidColumns.
        /// </summary>
        public void AppendData(string sourceName, string itemName, ApiDataRequest apiDataRequest)
        {
            try
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                // Reads the empty table through the item's transactional connection when one is
                // open, so the schema read joins the same transaction as the later append.
                var tableRequired = Sync.MasterContext.Items.GetEmptyDataTableForExistingData(item.ID, true, GetSeparateWrappedConnectionWithTransactionIfExists(item.ID));
                var appendData = HttpHelper.GetDataTableFromApiRequest(apiDataRequest, tableRequired);
                AppendDataIfColumnsPresent(item, appendData, true);
            }
            catch (Exception e)
            {
                // Every failure, including item lookup and the HTTP request, is rethrown as a
                // plain Exception carrying the item name. The original exception is kept as
                // InnerException.
                throw new Exception($"Error appending data for item '{itemName}'.", e);
            }
        }

        /// <summary>
        /// Runs on the item's transactional connection when one is open, so the clear lands only
        /// when End commits.
        /// </summary>
        public void ClearData(string sourceName, string itemName)
        {
            var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
            Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Clearing data from item '{itemName}'.");
            Sync.MasterContext.Items.ClearData(item.ID, GetSeparateWrappedConnectionWithTransactionIfExists(item.ID));
        }

        /// <summary>
        /// The source is looked up before anything else. When the item already exists, only its
        /// client metadata is replaced: its name and its Standard type are left as they are.
        /// Passing a null type yields the type "CustomAction".
        /// </summary>
        public void Create(string sourceName, string itemName, string? type = null)
        {
            var source = InterimSourceRepository.GetByName(sourceName);
            var existingItem = InterimItemRepository.TryGetBySourceNameAndItemName(sourceName, itemName);
            var clientMetadataDto = new ClientMetadataDto { Type = type ?? "CustomAction" };
            if (existingItem == null)
            {
                Sync.MasterContext.Items.Create(new ItemDto
                {
                    SourceID = source.ID,
                    Name = itemName,
                    Type = "Standard",
                    ClientMetadata = clientMetadataDto
                });
            }
            else
            {
                Sync.MasterContext.Items.UpdateClientMetadata(existingItem.ID, clientMetadataDto);
            }
        }

        /// <summary>
        /// <para>Prepares the configuration of a standard item for future sync sessions. Creates or updates the item on the source.</para>
        /// </summary>
        /// <remarks>The source name is used to identify the source, and must exactly match the source name given in the master user interface.</remarks>
        /// <remarks>The item name is unique on the source. Warning: if the item name matches an existing item, then this method will update that item.</remarks>
        /// <param name="sourceName">Name of the source that this item should be created or updated in.</param>
        /// <param name="itemName">Friendly name for the item.</param>
        /// <param name="loadTypeConfigDto">Configures the type of sync load for this item.</param>
        public void CreateOrUpdateItem(string sourceName, string itemName, LoadTypeConfigDto loadTypeConfigDto, string? type = null)
        {
            // Checked before any repository call, so a null configuration never triggers a source
            // lookup.
            if (loadTypeConfigDto == null)
            {
                throw new ArgumentNullException(nameof(loadTypeConfigDto));
            }

            // The source name is converted to SyncSourceName. A source that is not found becomes a
            // NotFoundException for SyncSourceForItemManagement.
            var maybeSyncSource = SyncSourceRepository.GetSourceByNameForItemManagement((SyncSourceName)sourceName);
            if (maybeSyncSource.HasNoValue)
            {
                throw new NotFoundException(typeof(SyncSourceForItemManagement));
            }
            var syncSource = maybeSyncSource.GetValueOrThrow();

            // The indexer returns a Maybe, not null, when no item on the source has this name.
            var maybeExistingItem = syncSource.Items[(SyncItemName)itemName];

            var clientMetadata = new ClientMetadata { Type = type ?? "CustomAction" };

            if (maybeExistingItem.HasNoValue) // Create new item
            {
                // A new item starts with SyncItemId.None and no app-generated data ID. It is added
                // only to the in-memory source and is persisted by the Save call below.
                var newItem = new SyncItemStandard(SyncItemId.None, (SyncItemName)itemName, loadTypeConfigDto.ToModel(), clientMetadata, CSharpFunctionalExtensions.Maybe<int>.None);
                syncSource.Items.Add(newItem);
            }
            else // Update existing item
            {
                var existingItem = maybeExistingItem.GetValueOrThrow();

                // Only standard items can be rewritten here. Any other kind throws before the
                // source is saved, so nothing is persisted.
                if (existingItem is not SyncItemStandard itemAsStandard)
                {
                    throw new InvalidOperationException($"Existing item ({existingItem.Id}: '{existingItem.Name}') is not a standard item.");
                }

                // Keeps the existing Id, Name and AppGeneratedDataId, and replaces only the load
                // configuration and client metadata.
                var itemToUpdate = new SyncItemStandard(itemAsStandard.Id, itemAsStandard.Name, loadTypeConfigDto.ToModel(),
                    clientMetadata, itemAsStandard.AppGeneratedDataId);
                syncSource.Items.UpdateByExample(itemToUpdate);
            }

            // Create and update share this single save. A failed Result is surfaced as
            // InvalidOperationException carrying the repository's error text.
            var saveResult = SyncSourceRepository.Save(syncSource);
            if (saveResult.IsFailure)
            {
                throw new InvalidOperationException(saveResult.Error);
            }
        }

        public void Delete(string sourceName, string itemName)
        {
            // The item's transactional connection is disposed and forgotten before the delete.
            // Without this, the dictionary would keep a connection for an item that no longer
            // exists.
            var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
            var separateWrappedConnection = GetSeparateWrappedConnectionWithTransactionIfExists(item.ID);
            if (separateWrappedConnection != null)
            {
                CleanUpSeparateWrappedConnection(separateWrappedConnection);
                ItemIDToSeparateWrappedConnectionWithTransaction.Remove(item.ID);
            }
            Sync.MasterContext.Items.Delete(item.ID, true);
        }

        /// <summary>
        /// Safe to call with no sessions open, because the dictionary is then empty.
        /// </summary>
        public void Dispose()
        {
            ItemIDToSeparateWrappedConnectionWithTransaction.Values.ForEach(CleanUpSeparateWrappedConnection);
        }

        public void End(string sourceName, string itemName, int warningCount)
        {
            // Commits before the session end is recorded, so the item's transactional writes are
            // saved before Sync_End_CustomActions runs. Without a transactional connection, the
            // method only logs and ends the session.
            var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
            var separateWrappedConnection = GetSeparateWrappedConnectionWithTransactionIfExists(item.ID);
            if (separateWrappedConnection != null)
            {
                separateWrappedConnection.CommitTransaction(true);
                CleanUpSeparateWrappedConnection(separateWrappedConnection);
                ItemIDToSeparateWrappedConnectionWithTransaction.Remove(item.ID);
            }
            Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Ending sync session for item '{itemName}'.");
            Sync.MasterContext.InternalItems.Sync_End_CustomActions(item.ID, warningCount );
        }

        public void Fail(string sourceName, string itemName, string message)
        {
            // Logged before the try block, so the error message is written even when the item
            // lookup later throws.
            Sync.Sources.Log(sourceName, Sync.LogSeverities.ERROR, $"Sync session failed for item '{itemName}' with message: {message}");
            try
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                var separateWrappedConnection = GetSeparateWrappedConnectionWithTransactionIfExists(item.ID);
                if (separateWrappedConnection != null)
                {
                    // The connection is disposed without CommitTransaction, unlike in End.
                    CleanUpSeparateWrappedConnection(separateWrappedConnection);
                    ItemIDToSeparateWrappedConnectionWithTransaction.Remove(item.ID);
                }
                Sync.MasterContext.InternalItems.Sync_Fail_CustomActions(item.ID, message);
            }
            catch (OpenSessionNotFoundException e)
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.WARNING, $"Unable to fail the session for item '{itemName}'.\n{e.Message}");
            }
        }

        public void IncrementData(string sourceName, string itemName, DataTable dataTable, string incrementalDataColumnName)
        {
            // An empty table skips both the item lookup and the increment, and only logs.
            if (dataTable.Rows.Count > 0)
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);

                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Incrementally updating '{itemName}' with {dataTable.Rows.Count} rows.");
                // incrementalDataColumnName is forwarded as the column that IncrementDataByDate
                // works from. No check is made here that the table contains it.
                Sync.MasterContext.Items.IncrementDataByDate(item.ID, dataTable, incrementalDataColumnName, WillDataBeModifiedOutsideApi, GetSeparateWrappedConnectionWithTransactionIfExists(item.ID));
            }
            else
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Item '{itemName}' was not incrementally updated as there were no records returned.");
            }
        }

        public void IncrementData<T>(string sourceName, string itemName, IEnumerable<T> objects, string incrementalDataColumnName)
        {
            // Matches the DataTable overload. Any() decides whether anything is looked up or
            // written, and Count() supplies the row count for the log line.
            if (objects.Any())
            {

                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);

                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Incrementally updating '{itemName}' with {objects.Count()} rows.");
                Sync.MasterContext.Items.IncrementDataByDate(item.ID, objects, incrementalDataColumnName, WillDataBeModifiedOutsideApi, GetSeparateWrappedConnectionWithTransactionIfExists(item.ID));
            }
            else
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Item '{itemName}' was not incrementally updated as there were no records returned.");
            }

        }

        public void IncrementData(string sourceName, string itemName, ApiDataRequest apiDataRequest, string incrementalDataColumnName)
        {

            try
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                // The same connection, or null, is used both to shape the response table and to
                // apply the increment.
                var wrappedConnectionWithTransaction = GetSeparateWrappedConnectionWithTransactionIfExists(item.ID);
                
                var emptyData = Sync.MasterContext.Items.GetEmptyDataTableForExistingData(item.ID, true, wrappedConnectionWithTransaction);
                
                var incrementalData = HttpHelper.GetDataTableFromApiRequest(apiDataRequest, emptyData);

                // The emptiness check comes after the HTTP request, so the request is always sent,
                // even when it returns no rows.
                if (incrementalData.Rows.Count > 0)
                {
                    Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Incrementally updating '{itemName}' with {incrementalData.Rows.Count} rows");
                    Sync.MasterContext.Items.IncrementDataByDate(item.ID, incrementalData, incrementalDataColumnName, WillDataBeModifiedOutsideApi, wrappedConnectionWithTransaction);
                }
                else
                {
                    Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Item '{itemName}' was not incrementally updated as there were no records returned.");
                }
            }
            catch (Exception e)
            {
                // Wraps any failure in the lookup, request or increment with the item name,
                // keeping the cause as InnerException.
                throw new Exception($"Error incrementing data for item '{itemName}'.", e);
            }

        }

        public void IncrementDataByKey<T>(string sourceName, string itemName, IEnumerable<T> objects, List<string> listOfColumnNames)
        {
            if (objects.Any())
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                // The key names are joined with commas for the log. For example, ["Id", "Region"]
                // is written as "Id,Region".
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Incrementally updating '{itemName}' using the following as keys {listOfColumnNames.Select(c => c).Join(",")} with {objects.Count()} rows");
                // The fifth argument is false here and in the DataTable overload, but true in the
                // ApiDataRequest overload.
                Sync.MasterContext.Items.IncrementDataByKey(item.ID, objects, listOfColumnNames, WillDataBeModifiedOutsideApi, false, GetSeparateWrappedConnectionWithTransactionIfExists(item.ID));
            }
            else
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Item '{itemName}' was not incrementally updated as there were no records returned.");
            }
        }

        public void IncrementDataByKey(string sourceName, string itemName, DataTable dataTable, List<string> listOfColumnNames)
        {
            // Same flow as the generic overload. An empty table writes only the log line.
            if (dataTable.Rows.Count > 0)
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Incrementally updating '{itemName}' using the following as keys {listOfColumnNames.Select(c => c).Join(",")} with {dataTable.Rows.Count} rows");
                Sync.MasterContext.Items.IncrementDataByKey(item.ID, dataTable, listOfColumnNames, WillDataBeModifiedOutsideApi, false, GetSeparateWrappedConnectionWithTransactionIfExists(item.ID));
            }
            else
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Item '{itemName}' was not incrementally updated as there were no records returned.");
            }
        }
        /// <summary>
        /// Combines the API template flow of the ApiDataRequest IncrementData overload with
        /// key-based matching on listOfColumnNames.
        /// </summary>
        public void IncrementDataByKey(string sourceName, string itemName, ApiDataRequest apiDataRequest,
            List<string> listOfColumnNames)
        {
            try
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                var wrappedConnection = GetSeparateWrappedConnectionWithTransactionIfExists(item.ID);
                
                var emptyData = Sync.MasterContext.Items.GetEmptyDataTableForExistingData(item.ID, true, wrappedConnection);
                
                var incrementalData = HttpHelper.GetDataTableFromApiRequest(apiDataRequest, emptyData);

                if (incrementalData.Rows.Count > 0)
                {
                    Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Incrementally updating '{itemName}' using the following as keys {listOfColumnNames.Select(c => c).Join(",")} with {incrementalData.Rows.Count} rows");
                    // Passes true for the fifth argument, unlike the DataTable and object
                    // overloads, which pass false.
                    Sync.MasterContext.Items.IncrementDataByKey(item.ID, incrementalData, listOfColumnNames, WillDataBeModifiedOutsideApi, true,
                        wrappedConnection);
                }
                else
                {
                    Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Item '{itemName}' was not incrementally updated as there were no records returned.");
                }
            }
            catch (Exception e)
            {
                // Wraps any failure with the item name, keeping the cause as InnerException.
                throw new Exception($"Error incrementing data for item '{itemName}'.", e);
            }
        }

        public void SnapshotData(string sourceName, string itemName, DataTable dataTable, string snapshotPeriod, TimeZoneInfo timeZone)
        {
            // The period and time zone come from the caller rather than the item's configuration.
            // Snapshot calls do not pass the transactional connection, so they run outside any
            // open item transaction.
            if (dataTable.Rows.Count > 0)
            {
                // Logged before the item lookup, so this line appears even when the item name is
                // unknown and the lookup then throws.
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Adding item '{itemName}' {snapshotPeriod} snapshot with {dataTable.Rows.Count} rows.");
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                Sync.MasterContext.Items.SnapshotData(item.ID, dataTable, snapshotPeriod, timeZone, WillDataBeModifiedOutsideApi);
            }
            else
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"No snapshot data was added to item '{itemName}' as there were no records returned.");
            }
        }

        /// <summary>
        /// <para>
        /// Appends the supplied snapshot data (via a DataTable) to the specified standard item.
        /// </para>
        /// <para>
        /// The item must already be configured for snapshots, with a snapshot period and time zone.
        /// </para>
        /// </summary>
        /// <param name="sourceName">Name of the source that this item is being appended to.</param>
        /// <param name="itemName">Name of the item that data is being appended to.</param>
        /// <param name="dataTable">Data that is being appended to the item.</param>
        public void SnapshotData(string sourceName, string itemName, DataTable dataTable)
        {
            if (dataTable.Rows.Count > 0)
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                // The period fails on null or empty, and the time zone fails on null, empty or
                // whitespace. Either gap throws before any data is written.
                if (string.IsNullOrEmpty(item.SnapshotPeriod) || string.IsNullOrWhiteSpace(item.SnapshotTimezone))
                {
                    throw new ConfigurationErrorsException($"Item {itemName} exists but is incorrectly configured for a Snapshot sync. Use the CreateOrUpdate method to configure this item.");
                }

                // TZConvert.GetTimeZoneInfo accepts both Windows and IANA zone IDs, so
                // "Australia/Sydney" and "AUS Eastern Standard Time" both resolve.
                var sourceTimeZone = TZConvert.GetTimeZoneInfo(item.SnapshotTimezone);
                // SnapshotDayEnd is used only in this message. When it is null, the interpolation
                // prints nothing after "offset", and it is not passed to SnapshotData.
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Adding item '{itemName}' {item.SnapshotPeriod} snapshot with {dataTable.Rows.Count} rows. Day end is offset {item.SnapshotDayEnd?.Hours}.");
                Sync.MasterContext.Items.SnapshotData(item.ID, dataTable, item.SnapshotPeriod, sourceTimeZone, WillDataBeModifiedOutsideApi);
            }
            else
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"No snapshot data was added to item '{itemName}' as there were no records returned.");
            }
        }

        public void SnapshotData<T>(string sourceName, string itemName, IEnumerable<T> objects, string snapshotPeriod, TimeZoneInfo timeZone)
        {
            // An empty sequence only logs. Any() and Count() both run before the item is looked
            // up.
            if (objects.Any())
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Adding item '{itemName}' {snapshotPeriod} snapshot with {objects.Count()} rows.");
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                Sync.MasterContext.Items.SnapshotData(item.ID, objects, snapshotPeriod, timeZone, WillDataBeModifiedOutsideApi);
            }
            else
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"No snapshot data was added to item '{itemName}' as there were no records returned.");
            }
        }

        public void SnapshotData(string sourceName, string itemName, ApiDataRequest apiDataRequest, string snapshotPeriod, TimeZoneInfo timeZone)
        {
            try
            {
                var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
                // Reads the template through InternalItems with a null connection, unlike the
                // append and increment API overloads, which use Items and the item's transactional
                // connection.
                var emptyData = Sync.MasterContext.InternalItems.GetEmptyDataTableForExistingData(item.ID, true, null);
                var snapshotData = HttpHelper.GetDataTableFromApiRequest(apiDataRequest, emptyData);

                // The HTTP request is always made. The emptiness check only decides whether
                // SnapshotData is called.
                if (snapshotData.Rows.Count > 0)
                {
                    Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Adding item '{itemName}' {snapshotPeriod} snapshot with {snapshotData.Rows.Count} rows.");
                    Sync.MasterContext.Items.SnapshotData(item.ID, snapshotData, snapshotPeriod, timeZone, WillDataBeModifiedOutsideApi);
                }
                else
                {
                    Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"No snapshot data was added to item '{itemName}' as there were no records returned.");
                }
            }
            catch (Exception e)
            {
                // Wraps any failure with the item name, keeping the cause as InnerException.
                throw new Exception($"Error snapshotting data for item '{itemName}'.", e);
            }
        }

        public void Start(string sourceName, string itemName)
        {
            // Opens the session without a transactional connection. Data calls for the item then
            // pass null as their connection.
            var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
            // The initiator marks sessions opened through this API.
            Sync.MasterContext.Items.Sync_Start(item.ID, initiatedBy: "ProgrammaticAPI");
            Sync.Sources.Log(sourceName, Sync.LogSeverities.INFO, $"Starting sync session for item '{itemName}'.");
        }

        public void StartWithTransaction(string sourceName, string itemName)
        {
            // Start runs first, so the session is already open by the time the
            // duplicate-connection check below can throw.
            Start(sourceName, itemName);
            var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
            Sync.Sources.Log(sourceName, Sync.LogSeverities.WARNING, $"Item '{itemName}' is being sync'ed in a transactional session. Only do this if the use-case actually needs a transaction.");
            // At most one transactional connection is allowed per item. A second start for the
            // same item throws before a new connection is created.
            if (GetSeparateWrappedConnectionWithTransactionIfExists(item.ID) != null)
            {
                throw new InvalidOperationException($"Existing wrapped connection with transaction exists for item ID '{item.ID}'. It may not have been cleaned up.");
            }
            // Transactions for other items may run at the same time. That case only produces a
            // warning.
            if (ItemIDToSeparateWrappedConnectionWithTransaction.Count > 0)
            {
                Sync.Sources.Log(sourceName, Sync.LogSeverities.WARNING, $"There is already one or more transactional item session in progress. Consider ending them before starting a new item session.");
            }
            // Each transactional item gets its own connection from NewSyncSqlConnection. The
            // transaction is started before the connection is stored, so any stored entry already
            // has an open transaction.
            var separateWrappedConnectionForItemSync = new WrappedSqlConnection(Sync.MasterContext.NewSyncSqlConnection);
            separateWrappedConnectionForItemSync.StartNewTransaction();
            ItemIDToSeparateWrappedConnectionWithTransaction[item.ID] = separateWrappedConnectionForItemSync;
        }

        public void SyncUploadedFile(string sourceName, string itemName, UploadedFileParameters parameters)
        {
            // Path checks come first. A null or empty path and a missing file each throw
            // ArgumentException before the source is looked up.
            if (string.IsNullOrEmpty(parameters.ItemPath))
            {
                throw new ArgumentException("ItemPath was null or empty.");
            }
            if (!File.Exists(parameters.ItemPath))
            {
                throw new ArgumentException($"File at path '{parameters.ItemPath}' does not exist.");
            }
            var fi = new FileInfo(parameters.ItemPath);
            var fileExtension = fi.Extension;
            // The match ignores case. For example, "Data.CSV" gives ".CSV", which lowers to ".csv"
            // and maps to "text"; ".xlsb" maps to "spreadsheet"; ".json" throws.
            var fileType = fileExtension.ToLower() switch
            {
                ".csv" or ".psv" or ".tsv" or ".txt" => "text",
                ".xls" or ".xlsx" or ".xlsb" => "spreadsheet",
                _ => throw new ArgumentException($"Unsupported file extension '{fileExtension}'."),
            };
            var source = InterimSourceRepository.GetByName(sourceName);
            // Only the source is resolved here. The item is passed to the processor by name, and
            // no item lookup or session call happens in this method.
            Sync.DirectUploadProcessor.ProcessUploadedFile(parameters.ItemPath, parameters.HasHeaderRow, fileType, itemName, source.ID);
        }

        /// <summary>
        /// The item is already resolved by this point. The source is fetched only to supply its
        /// name for the log lines.
        /// </summary>
        private void AppendDataIfColumnsPresent(ItemDto item, DataTable dataTable, bool pruneInvalidColumns = false)
        {
            var source = InterimSourceRepository.GetByID(item.SourceID);
            (var tableHasZeroColumns, var tableHasZeroRows) = GetZeroColumnsOrRowsForDataTable(dataTable);
            // A table with no columns is skipped entirely, whatever its row count.
            if (tableHasZeroColumns)
            {
                Sync.Sources.Log(source.Name, Sync.LogSeverities.INFO, $"No data was appended to item '{item.Name}' as there were no rows or columns.");
                return;
            }
            // A table with columns but no rows is still sent to AppendData. Only the log wording
            // changes.
            if (tableHasZeroRows)
            {
                Sync.Sources.Log(source.Name, Sync.LogSeverities.INFO, $"Appending empty table for item '{item.Name}' as there were no rows.");
            }
            else
            {
                Sync.Sources.Log(source.Name, Sync.LogSeverities.INFO, $"Adding {dataTable.Rows.Count} rows to item '{item.Name}'.");
            }
            // Uses the item's transactional connection when one is open, and otherwise passes
            // null.
            Sync.MasterContext.Items.AppendData(item.ID, dataTable, WillDataBeModifiedOutsideApi, pruneInvalidColumns, GetSeparateWrappedConnectionWithTransactionIfExists(item.ID));
        }

        private void AppendDataIfColumnsPresent(string sourceName, string itemName, DataTable dataTable, bool pruneInvalidColumns = false)
        {
            // The resolving overload used by the public DataTable append. An unknown item name
            // fails here, before any table checks run.
            var item = InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
            AppendDataIfColumnsPresent(item, dataTable, pruneInvalidColumns);
        }

        /// <summary>
        /// The single disposal point shared by Delete, End, Fail and Dispose. Removing the
        /// dictionary entry is left to each caller.
        /// </summary>
        private void CleanUpSeparateWrappedConnection(WrappedSqlConnection separateWrappedConnection)
        {
            separateWrappedConnection.Dispose();
        }

        /// <summary>
        /// TryGetValue leaves the out value null when the item has no transactional session.
        /// Callers pass that null straight to MasterContext.
        /// </summary>
        private WrappedSqlConnection? GetSeparateWrappedConnectionWithTransactionIfExists(int itemID)
        {
            WrappedSqlConnection? separateWrappedConnectionWithTransaction;
            ItemIDToSeparateWrappedConnectionWithTransaction.TryGetValue(itemID, out separateWrappedConnectionWithTransaction);
            return separateWrappedConnectionWithTransaction;
        }

        /// <summary>
        /// Item1 is true when there are no columns and Item2 is true when there are no rows. An
        /// empty schema with no rows therefore gives (true, true), which the caller treats as the
        /// zero-columns case.
        /// </summary>
        private Tuple<bool, bool> GetZeroColumnsOrRowsForDataTable(DataTable dataTable)
        {
            return new Tuple<bool, bool>(dataTable.Columns.Count == 0, dataTable.Rows.Count == 0);
        }
    }
}
