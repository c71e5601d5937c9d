/*
 * Takes real-time record batches and budget uploads into per-item tables in the sync database,
 * then pushes the new rows into built databases. Accept validates a batch against the item's
 * persisted table and inserts each record in one transaction, counting records whose key columns
 * already match as failures. It then updates every pending database up to the identity of the last
 * inserted row. AcceptBFPBudgetUpdate deletes the budget rows in the period and dimension filters,
 * bulk copies the new rows under a fresh correlation ID, and passes the largest SyncRowNumber for
 * that ID to a post-ingestion callback. CatchUpDatabase replays each real-time item into a
 * database that is being built.
 */
using Autofac;
using NLog;
using Dorlavex.Constants.Sync;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.BFP;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.BFP.Validation;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Models.RealTime;
using Dorlavex.Master.Repositories;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Server.Item;
using Dorlavex.Sync.Server.ItemData.Statistics;
using Shared.App.Session;
using Shared.Email;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Sql.Connection;
using Shared.Sql.MSSqlErrorNumber;
using Shared.Time;
using SqlExtensions = Shared.Extensions.SqlExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Dorlavex.Master.RealTime;

/// <summary>
/// Holds no state of its own beyond the injected services, so each call works only on its arguments
/// and the sync database.
/// </summary>
class RealTimeDataIngestor : IRealTimeDataIngestor
{
    internal RealTimeDataIngestor(
        IIsolatedReadCommittedSyncSqlConnectionFactory syncDbConnectionFactory,
        ISystemSettingRepository systemSettingsRepository,
        IDatabaseRepository databaseRepository,
        IDatabaseMetadataProvider databaseMetadataProvider,
        IBuiltDatabaseService builtDatabaseService,
        IItemRepository itemRepository,
        IStreamDataBuildContext streamDataBuildContext,
        IItemContext itemContext,
        ISourceContext sourceContext,
        IRealTimeDatabaseUpdateCreator realTimeDatabaseUpdateCreator)
    {
        SyncDbConnectionFactory = syncDbConnectionFactory;
        SystemSettingsRepository = systemSettingsRepository;
        DatabaseRepository = databaseRepository;
        DatabaseMetadataProvider = databaseMetadataProvider;
        BuiltDatabaseService = builtDatabaseService;
        ItemRepository = itemRepository;
        StreamDataBuildContext = streamDataBuildContext;
        SourceContext = sourceContext;
        ItemContext = itemContext;
        RealTimeDatabaseUpdateCreator = realTimeDatabaseUpdateCreator;
    }

    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    private IBuiltDatabaseService BuiltDatabaseService { get; }
    private ISourceContext SourceContext { get; }
    private IItemContext ItemContext { get; }
    private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }
    private IDatabaseRepository DatabaseRepository { get; }
    private IItemRepository ItemRepository { get; }
    private ISystemSettingRepository SystemSettingsRepository { get; }
    private IStreamDataBuildContext StreamDataBuildContext { get; }
    private IIsolatedReadCommittedSyncSqlConnectionFactory SyncDbConnectionFactory { get; }
    private IRealTimeDatabaseUpdateCreator RealTimeDatabaseUpdateCreator { get; }

    /// <summary>
    /// Returns per-record counts of inserted records and records rejected because their key already
    /// exists. Bad requests are thrown before any row is written.
    /// </summary>
    public RealTimeUpdateResult Accept(int itemID, Sync.Client.ItemData itemData)
    {
        var result = new RealTimeUpdateResult();

        // must be valid item
        var item = ItemRepository.GetByID(itemID);
        // Exact, case-sensitive string match; any other process type rejects the whole call.
        if (item.IncrementalProcessType != "RealTime")
        {
            throw new BadRequestException("Item not configured for real time updates");
        }

        // The table's DataColumns, as name and type pairs, drive both the column check in
        // ValidateRecords and the column list of every INSERT.
        var itemTable = new PersistedTable(item, true, SystemSettingsRepository.DataCompressionType_SyncDBItemTables);
        string itemTableName = itemTable.TableName;
        var itemTableColumns = itemTable.DataColumns;
        // The incremental columns act as the record key: they are used for the duplicate lookup
        // and must not be null.
        var itemTableKeyColumns = item.GetIncrementalDataColumnNamesAsEnumerable();

        // Validation runs before any connection is opened, so a malformed batch writes nothing.
        ValidateRecords(itemData.Records, itemTableColumns, itemTableKeyColumns.ToList());

        // Takes the SCOPE_IDENTITY of each successful insert in turn, so it ends as the identity
        // of the last inserted record. It stays null when every record already existed, and then
        // no database update runs.
        int? latestSequenceForAcceptedData = null; // Sync Row number of largest row seen.

        using (var syncDbConnection = SyncDbConnectionFactory.CreateSqlConnection())
        {
            // All inserts share this transaction; if any insert throws, CommitTransaction is never
            // reached.
            syncDbConnection.StartNewTransaction();
            for (int i = 0; i < itemData.Records.Count; i++) // For loop as we need to know the index of the iteration.
            {
                var record = itemData.Records[i];
                // The lookup runs on the same connection and transaction as earlier inserts, so a
                // key repeated within one batch is inserted once and counted as already existing
                // the second time.
                if (RecordAlreadyExists(syncDbConnection, itemTableName, itemTableKeyColumns, record))
                {
                    result.RecordFailedAlreadyExists();
                }
                else
                {

                    latestSequenceForAcceptedData = InsertRecordAndGetIdentity(syncDbConnection, itemTableName, itemTableColumns, record, i);
                    result.RecordSuccessful();
                }
            }
            syncDbConnection.CommitTransaction(true);
        }

        // If we had successful record updates on the item table updating databases of the real time data.
        if (latestSequenceForAcceptedData.HasValue)
        {
            // Runs only after the commit, so databases read committed rows. UpdateDatabases is
            // called with errorOnFailure false, so database failures are logged rather than
            // returned to the caller.
            UpdateDatabases(itemID, latestSequenceForAcceptedData.Value);
        }

        return result;
    }

    /// <summary>
    /// The optional callback replaces the default PostBFPIngestionRTDatabaseUpdate. It receives the
    /// budget's database, budget.ItemID and the highest SyncRowNumber written by this call.
    /// </summary>
    public void AcceptBFPBudgetUpdate(
        Budget budget,
        DateRange budgetPeriod,
        IEnumerable<DimensionFilter> dimensionFilters,
        List<BudgetRecord> records,
        Action<Models.Database, int, int>? postIngestionProcessingMethod = null)
    {
        Action<Models.Database, int, int> postIngestionProcessingMethodToBeInvoked = postIngestionProcessingMethod ?? PostBFPIngestionRTDatabaseUpdate;


        string syncTableName = QuotedTableNameWithSyncSchema(ItemUtilities.GetItemTableName(budget.SourceName, budget.ItemName));

        int? latestItemRowNumber = null;

        // Requires an item with this source and item name to exist; its ID is used for the sync
        // start, end and fail calls.
        var itemID = ItemContext.FindItemIDBySourceNameAndItemName(budget.SourceName, budget.ItemName)!.Value;

        // Marks the item as syncing. The catch block below pairs it with Sync_Fail, and the
        // success path pairs it with Sync_End.
        ItemContext.Sync_Start(itemID, "RealTimeDataIngestor");

        try
        {
            using (var syncDbConnection = SyncDbConnectionFactory.CreateSqlConnection())
            {
                // Every row bulk copied in this call carries this ID, which lets the later MAX
                // query pick out only these rows.
                var correlationID = Guid.NewGuid().ToString();

                // The delete and the bulk insert commit together, so old budget rows are never
                // removed without their replacements.
                syncDbConnection.StartNewTransaction();

                // Delete initial budget data from Sync table
                var paramList = new List<SqlParameter>
                {
                    new SqlParameter("budgetStartDate", budgetPeriod.StartDate),
                    new SqlParameter("budgetEndDate", budgetPeriod.EndDate)
                };

                (string deleteStatement, List<SqlParameter> dimensionFilterParamList) = ConstructSyncTableDeleteStatementForBudgetUpdate(syncTableName, dimensionFilters);

                paramList.AddRange(dimensionFilterParamList);

                // Removes existing rows that overlap the budget period and match every dimension
                // filter before the new rows are loaded.
                syncDbConnection.ExecuteSqlCommand(deleteStatement, paramList.ToArray());

                // Setup bulk copy for budget data
                IWrappedSqlBulkCopy bulkCopy = syncDbConnection.CreateBulkCopy(SqlBulkCopyOptions.TableLock | SqlBulkCopyOptions.FireTriggers);

                bulkCopy.SetDestinationTableName(syncTableName);

                var dataTable = new DataTable();

                // Column CLR types come from SyncItemColumns type names resolved with
                // Type.GetType, and each column maps to a destination column of the same name.
                DefineBudgetColumn(bulkCopy, dataTable, "PeriodStartDate", SyncItemColumns.PERIOD_DATES_TYPE.ToString());
                DefineBudgetColumn(bulkCopy, dataTable, "PeriodEndDate", SyncItemColumns.PERIOD_DATES_TYPE.ToString());
                DefineBudgetColumn(bulkCopy, dataTable, "CorrelationID", SyncItemColumns.CORRELATION_ID_TYPE.ToString());

                budget.Dimensions.ForEach(d =>
                {
                    DefineBudgetColumn(bulkCopy, dataTable, d.Name, SyncItemColumns.DIMENSION_TYPE.ToString());
                });

                budget.Measures.ForEach(m =>
                {
                    DefineBudgetColumn(bulkCopy, dataTable, m.Name, SyncItemColumns.MEASURE_TYPE.ToString());
                });

                foreach (var record in records)
                {
                    DataRow row = dataTable.NewRow();

                    row["PeriodStartDate"] = record.Period.StartDate;
                    row["PeriodEndDate"] = record.Period.EndDate;
                    row["CorrelationID"] = correlationID;

                    // Record keys must match a defined dimension or measure name, because the
                    // DataRow indexer throws for an unknown column.
                    record.Dimensions.ForEach(d => { row[d.Key] = d.Value; });
                    record.Measures.ForEach(m => { row[m.Key] = m.Value; });

                    dataTable.Rows.Add(row);
                }

                bulkCopy.WriteToServer(dataTable);

                // Reads the highest SyncRowNumber among the rows tagged with this correlation ID,
                // inside the same transaction as the insert.
                latestItemRowNumber = Convert.ToInt32(syncDbConnection.ExecuteScalar(
                    $"SELECT max(SyncRowNumber) from {syncTableName} WHERE [CorrelationID] = @correlationId", Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout(),
                    parameters: new SqlParameter("correlationID", correlationID)));

                syncDbConnection.CommitTransaction(true);
            }
        }
        catch (Exception e)
        {
            var errorMessage = "Failed to accept BFP budget update.";

            Logger.Error(e, errorMessage);

            ItemContext.Sync_Fail(itemID, errorMessage + Environment.NewLine + e.Message);
            SourceContext.Sync_Fail(SourceContext.GetByName(budget.SourceName).ID, errorMessage + Environment.NewLine + e.Message, false);

            throw;
        }

        var source = SourceContext.GetByName(budget.SourceName);
        ItemContext.Sync_End(itemID, new ItemEndRequest());
        SourceContext.Sync_End(source.ID);

        var database = DatabaseRepository.GetByID(budget.DatabaseID);

        // Post-processing receives budget.ItemID, not the itemID looked up by name above.
        postIngestionProcessingMethodToBeInvoked(database, budget.ItemID!.Value, latestItemRowNumber!.Value);
    }

    /// <summary>
    /// Used while a database is being built. It does nothing when the builder has no real-time
    /// items. One built-database handle and one sync connection are shared by all items.
    /// </summary>
    public void CatchUpDatabase(string databaseName, IDatabaseBuilder databaseBuilder)
    {
        if (!databaseBuilder.RealTimeItemsManager.HasRealTimeSyncItems)
        {
            return;
        }


        using (var BuiltDatabase = BuiltDatabaseService.GetBuiltDatabase(databaseName))
        using (var syncDbConnection = SyncDbConnectionFactory.CreateSqlConnection())
        {
            foreach (var realTimeSyncItem in databaseBuilder.RealTimeItemsManager.RealTimeSyncItems)
            {
                var latestItemRowNumber = new MaxSyncRowNumberQuery(realTimeSyncItem.ObjectName, syncDbConnection)
                    .GetValue(databaseBuilder.SqlCommandTimeoutTimeSpan);

                // A null max means the item's sync table has no rows, so there is nothing to
                // replay for that item.
                if (!latestItemRowNumber.HasValue)
                {
                    continue;
                }

                RealTimeDatabaseUpdateCreator.CreateForBuildingDatabase(realTimeSyncItem.ID, latestItemRowNumber.Value, databaseName, databaseBuilder, BuiltDatabase, StreamDataBuildContext)
                    .Execute();
            }
        }
    }

    private (string, List<SqlParameter>) ConstructSyncTableDeleteStatementForBudgetUpdate(string quotedItemTableName, IEnumerable<DimensionFilter> dimensionFilters)
    {
        StringBuilder deleteStatement = new StringBuilder($"DELETE q FROM {quotedItemTableName} q WITH (TABLOCK) ");

        List<SqlParameter> paramList = new List<SqlParameter>();

        var i = 0;

        foreach (var dimensionFilter in dimensionFilters)
        {
            // The counter gives each filter its own parameter name and table alias.
            var filterTableParam = $"@filterTable_{i}";

            var dataTable = new DataTable();

            dataTable.Columns.Add("filterValue", typeof(string));

            foreach (var filterStr in dimensionFilter.Filters)
            {
                dataTable.Rows.Add(filterStr);
            }

            string quotedDimension = dimensionFilter.Dimension.QuoteIdentifier();

            var filterClause = $"JOIN {filterTableParam} t{i} ON (q.{quotedDimension} = t{i}.filterValue)";

            deleteStatement.AppendLine(filterClause);

            var tableTypeParam = new SqlParameter(filterTableParam, SqlDbType.Structured)
            {
                Value = dataTable,
                TypeName = "[sync].FilterValueType"
            };

            paramList.Add(tableTypeParam);

            i += 1;
        }

        //Apply the date range check
        deleteStatement.Append(@" WHERE [PeriodStartDate] < @budgetEndDate
                    AND [PeriodEndDate] > @budgetStartDate");

        return (deleteStatement.ToString(), paramList);
    }

    /// <summary>
    /// Adds the same column name to the bulk copy mapping and to the DataTable, keeping the two in
    /// step.
    /// </summary>
    private void DefineBudgetColumn(IWrappedSqlBulkCopy bulkCopy, DataTable table, string name, string type)
    {
        bulkCopy.AddColumnMapping(name, name);
        table.Columns.Add(name, Type.GetType(type));
    }

    private int InsertRecordAndGetIdentity(IWrappedSqlConnection syncDbConnection, string itemTableName, List<(string Name, string Type)> itemColumns, Dictionary<string, string?> record, int recordNumber)
    {
        string columnNames = string.Join(",", itemColumns.Select(c => c.Name.QuoteIdentifier()));
        string paramNames = string.Join(",", itemColumns.Select((c, i) => $"@{i}"));
        var parameters = itemColumns.Select((c, i) => new SqlParameter(i.ToString(), (object?)record[c.Name] ?? DBNull.Value)).ToArray();

        try
        {
            return Convert.ToInt32(
                syncDbConnection.ExecuteScalar(
                    $@"INSERT INTO {QuotedTableNameWithSyncSchema(itemTableName)} WITH (TABLOCK) ({columnNames}) VALUES ({paramNames}); SELECT SCOPE_IDENTITY();",
                    Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout(),
                    parameters: parameters));
        }
        catch (Exception e)
        {
            // Only a SqlException found as the inner exception, whose first error number is in
            // DataTypeConversionErrorCodes, becomes a BadRequestException naming the record index.
            // Everything else is rethrown unchanged.
            if (e.InnerException is SqlException sqlException)
            {
                // Handle conversion related errors
                if (sqlException.Errors.Count > 0 && DataTypeConversionErrorCodes.Contains(sqlException.Errors[0].Number))
                {
                    // Rethrow as bad request with helpful message
                    throw new BadRequestException($"Record at index {recordNumber} has invalid column data: {sqlException.Message}", e);
                }
                // Don't know about it... Let the original exception claim the server blame.
                throw;
            }

            // Let original do the blaming
            throw;
        }
    }

    /// <summary>
    /// Default budget callback. It updates only the budget's own database, using a
    /// PendingUpdateDatabase built from that database's current project version.
    /// </summary>
    private void PostBFPIngestionRTDatabaseUpdate(Models.Database database, int budgetItemID, int latestSequenceForAcceptedData)
    {
        using (var builtDatabase = BuiltDatabaseService.GetBuiltDatabase(database.Name))
        {
            var pendingUpdateDatabase = new PendingUpdateDatabase(database, builtDatabase.ProjectVersion.GetValue(), null);

            RealTimeDatabaseUpdateCreator.Create(budgetItemID, latestSequenceForAcceptedData, pendingUpdateDatabase, builtDatabase, StreamDataBuildContext)
                .Execute();

        }
    }

    private string QuotedTableNameWithSyncSchema(string tableName)
    {
        return ItemUtilities.QuotedTableNameWithSyncSchema(tableName);
    }

    /// <summary>
    /// Counts rows where every key column equals the record's value. Keys are checked for null
    /// beforehand, because an equality test with NULL in SQL matches no row.
    /// </summary>
    private bool RecordAlreadyExists(IWrappedSqlConnection syncDbConnection, string itemTableName, IEnumerable<string> itemKeyColumns, Dictionary<string, string?> record)
    {
        var matchers = itemKeyColumns.Select((c, i) => $"{c.QuoteIdentifier()} = @{i}");
        var parameters = itemKeyColumns.Select((c, i) => new SqlParameter(i.ToString(), (object?)record[c] ?? DBNull.Value)).ToArray();

        return (int)syncDbConnection.ExecuteScalar($"SELECT COUNT(1) FROM { QuotedTableNameWithSyncSchema(itemTableName)} WITH (TABLOCK) WHERE " + matchers.Join(" AND "), parameters: parameters) >= 1;
    }

    /// <summary>
    /// Each pending database of the item is updated in its own try block. When errorOnFailure is
    /// false, a failure is logged and the loop goes on to the next database. When it is true, the
    /// exception stops the loop.
    /// </summary>
    private void UpdateDatabases(int itemID, int latestSequenceForAcceptedData, bool errorOnFailure = false)
    {
        var pendingUpdateDatabases =
            new PendingUpdateDatabases(itemID, DatabaseRepository, DatabaseMetadataProvider);

        foreach (var database in pendingUpdateDatabases)
        {
            try
            {
                using (var builtDatabase = BuiltDatabaseService.GetBuiltDatabase(database.Name))
                {
                    RealTimeDatabaseUpdateCreator.Create(itemID, latestSequenceForAcceptedData, database, builtDatabase, StreamDataBuildContext)
                        .Execute();
                }
            }
            catch (Exception e) when (!errorOnFailure)
            {
                Logger.Error(e, "[Real Time Error] Error updating database {databaseName} with real time records", database.DisplayName);
            }
        }
    }

    /// <summary>
    /// Each record must have exactly the expected column names and non-null key values; the first
    /// record that breaks a rule is reported by its index. A batch whose size equals
    /// Real_Time_Record_Limit passes. For an expected set {A, B}, a record {A, C} fails on the
    /// extra column C before the missing column B is checked.
    /// </summary>
    private void ValidateRecords(List<Dictionary<string, string?>> records, List<(string Name, string Type)> expectedColumns, List<string> keyColumns)
    {
        if (records == null)
        {
            throw new BadRequestException("Records array is null");
        }

        int recordLimit = SystemSettingsRepository.Real_Time_Record_Limit;

        if (records.Count > recordLimit)
        {
            throw new BadRequestException($"Records array length has exceeded limit of {recordLimit} records");
        }

        // This list is only read, never reduced, so every record is checked against the full
        // expected set.
        var outstandingExpectedColumns = expectedColumns.Select(c => c.Name).ToList();

        for (int i = 0; i < records.Count; i++)
        {
            var extraActualColumns = records[i].Keys.Except(outstandingExpectedColumns);

            if (extraActualColumns.Any())
            {
                throw new BadRequestException($"Record at index {i} has unexpected columns: {string.Join(",", extraActualColumns)}");
            }
            var missingActualColumns = outstandingExpectedColumns.Except(records[i].Keys);

            if (missingActualColumns.Any())
            {
                throw new BadRequestException($"Record at index {i} is missing columns: {string.Join(",", missingActualColumns)}");
            }

            foreach (var keyColumn in keyColumns)
            {
                if (records[i][keyColumn] == null)
                {
                    throw new BadRequestException($"Record at index {i} has null value for key column: {keyColumn}");
                }
            }
        }
    }
}
