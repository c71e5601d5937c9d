/*
 * Copies rows from the persisted item table into the temp table for each part last modified before
 * the last sync process, matching rows on the part file column. It does nothing when the persisted
 * table lacks that column, when there was no previous sync, or when no part qualifies. Data
 * columns plus the part file column are listed in the same order in the INSERT and the SELECT, so
 * values line up by position.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Shared.Sql.Connection;
using static Dorlavex.Constants.Sync.Constants;
using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Sync.DataLoad.Item;

internal class CopyUnchangedItemDataIntoTempTableStep : Step
{
    public CopyUnchangedItemDataIntoTempTableStep(
        ITempTable tempTable,
        IPersistedTable persistedTable,
        DateTime? lastSyncProcess,
        IWrappedSqlConnection dbConnection,
        IItemProcessingPartsProvider processingPartsProvider,
        IItemEntity item,
        long? partsVersion)
    {
        TempTable = tempTable;
        PersistedTable = persistedTable;
        LastSyncProcess = lastSyncProcess;
        DbConnection = dbConnection;
        ProcessingPartsProvider = processingPartsProvider;
        Item = item;
        PartsVersion = partsVersion;
    }

    public override string Identifier => nameof(CopyUnchangedItemDataIntoTempTableStep);

    private ITempTable TempTable { get; }
    private IPersistedTable PersistedTable { get; }
    private DateTime? LastSyncProcess { get; }
    private IWrappedSqlConnection DbConnection { get; }
    private IItemProcessingPartsProvider ProcessingPartsProvider { get; }
    private IItemEntity Item { get; }
    private long? PartsVersion { get; }

    protected override void StepImplementation()
    {
        var persistedTablePartFileColumnExists = DbConnection.ColumnExists(
            PersistedTable.TableName,
            PART_FILE_COLUMN_NAME,
            TRANSFERRED_ITEMS_SCHEMA);
        // Without the part file column, persisted rows cannot be tied to parts, so nothing is
        // copied.
        if (!persistedTablePartFileColumnExists)
        {
            return;
        }

        var partFileIndicesToKeep = GetPartIndicesToKeep();
        if (!partFileIndicesToKeep.Any())
        {
            return;
        }

        // Indices are written as quoted literals, so parts 2 and 5 give '2', '5' for the IN
        // clause.
        var indicesToDelete = string.Join(", ", partFileIndicesToKeep.Select(index => $"'{index}'"));
        var merged = PersistedTable.DataColumns.Select(c => c.Item1).ToList();
        merged.Add(PART_FILE_COLUMN_NAME);
        var cols = string.Join(",", merged.Select(c => c.QuoteIdentifier()));

        // Both tables are locked with TABLOCK for the copy, and the temp table must already exist
        // with the same column names.
        var sql = "INSERT INTO " + TempTable.QuotedSchemaAndTableName + " WITH (TABLOCK) (" + cols + ") "
                  + "SELECT " + cols + " "
                  + "FROM " + PersistedTable.QuotedSchemaAndTableName + " WITH (TABLOCK)"
                  + $"WHERE {PART_FILE_COLUMN_NAME} IN ({indicesToDelete}) ";

        DbConnection.ExecuteSqlCommand(
            sql,
            commandTimeout: GetSyncSqlTimeout());
    }

    private IEnumerable<int> GetPartIndicesToKeep()
    {
        // With no recorded last sync, no part counts as unchanged, so the list is empty and the
        // step copies nothing.
        if (LastSyncProcess == null)
        {
            return new List<int>();
        }

        return ProcessingPartsProvider.ListParts(Item, PartsVersion).ToList()
            .Where(part => part.LastModified < LastSyncProcess)
            .Select(part => part.Index);
    }
}
