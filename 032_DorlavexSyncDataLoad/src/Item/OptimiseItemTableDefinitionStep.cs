/*
 * Finds the longest value held in each text-typed column of the temp table, rounds it up to a
 * multiple of ten, and hands the lengths to the persisted table to apply. When the persisted table
 * already exists, its current column lengths are read from the database and the larger of old and
 * new is kept, so no column's length is reduced.
 */
using System.Data;
using static Dorlavex.Constants.Sync.Constants;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Sql.Connection;
using Shared.Extensions;

namespace Dorlavex.Sync.DataLoad.Item;

internal class OptimiseItemTableDefinitionStep : Step
{
    public OptimiseItemTableDefinitionStep(
        IWrappedSqlConnection dbConnection,
        ITempTable tempTableDef,
        IPersistedTable persistedTable)
    {
        DbConnection = dbConnection;
        TempTableDefinition = tempTableDef;
        PersistedTable = persistedTable;
    }

    public override string Identifier => nameof(OptimiseItemTableDefinitionStep);

    private IWrappedSqlConnection DbConnection { get; }
    private ITempTable TempTableDefinition { get; }
    private IPersistedTable PersistedTable { get; }

    protected override void StepImplementation()
    {
        // get all columns that hold "text" data of varying length
        var allColumnsToOptimise = TempTableDefinition.DataColumns
            .Where(col => SQL_TEXT_TYPES.Any(type =>
                col.Item2.StartsWith(type, StringComparison.OrdinalIgnoreCase)))
            .ToList();

        var bestLengths = GetOptimisedColumnLengths(allColumnsToOptimise);

        // An empty list means there were no text columns, so the persisted table is left
        // untouched.
        if (bestLengths.Count > 0)
        {
            PersistedTable.ApplyOptimisedColumnLengths(bestLengths);
        }
    }

    /// <summary>
    /// Gets the optimised lengths for the columns.
    /// </summary>
    /// <param name="allColumnsToOptimise"></param>
    private List<(string ColumnName, int OptimisedSize)> GetOptimisedColumnLengths(
        List<(string, string)> allColumnsToOptimise)
    {
        if (allColumnsToOptimise.Count == 0)
        {
            return new List<(string ColumnName, int OptimisedSize)>();
        }

        var bestLengths = GetBestLengthsAsDictionary(allColumnsToOptimise, TempTableDefinition);

        var optimisedLengths = bestLengths;

        if (DbConnection.DoesTableExist(PersistedTable.TableName, PersistedTable.Schema))
        {
            // We need to merge existing bestlengths with new bestlengths
            // (existing bestlengths are fetched DIRECTLY from database, not from the table contract)
            // we save just max between these two to save space but not execute unnecessary ALTER tables
            var existingDbLengths = PersistedTable
                .GetExistingTableColumns(DbConnection)
                .ToDictionary(col => col.ColumnName, col => int.Parse(col.MaxLength));

            // An existing length of 80 and a new best of 40 keep 80. Columns found only in the
            // existing table land here too, but the select below picks just the optimised ones.
            optimisedLengths = existingDbLengths
                .Concat(bestLengths)
                .ToLookup(kvp => kvp.Key, kvp => kvp.Value)
                .ToDictionary(group => group.Key, group => group.Max());
        }

        // When the persisted table is absent, each length is the rounded best length alone.
        return allColumnsToOptimise.Select(oldColumn => (oldColumn.Item1, optimisedLengths[oldColumn.Item1]))
            .ToList();
    }

    private Dictionary<string, int> GetBestLengthsAsDictionary(List<(string, string)> allColumnsToOptimise,
        ITableDefinition table)
    {
        var maxLengths = string.Join(", ",
            allColumnsToOptimise.Select(column =>
                $"MAX(LEN({column.Item1.QuoteIdentifier()})) AS {column.Item1.QuoteIdentifier()}"));

        var sql = "SELECT " + maxLengths + " FROM " + table.QuotedSchemaAndTableName;

        // An aggregate SELECT without GROUP BY returns exactly one row even for an empty table, so
        // Rows[0] is present. Each MAX is aliased to its column name so that Field can read it
        // back.
        var bestLengths = DbConnection.DataTable(
                sql,
                timeout: GetSyncSqlTimeout())
            .Rows[0];

        var optimisedColumn = allColumnsToOptimise.ToDictionary(
            col => col.Item1,
            col => RoundToNextTen(bestLengths.Field<int?>(col.Item1) ?? 0));

        return optimisedColumn;
    }

    private int RoundToNextTen(int length)
    {
        // 37 gives ceiling(3.7) * 10 = 40, 40 stays 40, and 0 stays 0 until the check below raises
        // it.
        var maxLength = (int)Math.Ceiling(length / 10d) * 10;

        // Ensure we don't generate an invalid zero-length type.
        if (maxLength == 0)
        {
            maxLength = 10;
        }

        return maxLength;
    }
}
