/*
 * Helpers for item tables: building a table name as source name, underscore, item name, optionally
 * with the quoted sync schema; picking a length for string columns of a DataTable; and adding a
 * SyncMoment column as the first column.
 */
using System;
using System.Data;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Item;
using Shared.Extensions;

namespace Dorlavex.Master.Contexts.Item;

public static class ItemUtilities
{
    private const string c_syncSchema = "sync";

    [Obsolete("Consider using ITableDefinition class abstraction.")]
    public static string GetItemTableName(string sourceName, string itemName)
    {
        return sourceName + "_" + itemName;
    }

    /// <summary>
    /// Non-string columns get None. A declared MaxLength (above -1) is used as is, and
    /// skipOptimisation gives 4000. Otherwise the longest value's ToString length is rounded up to
    /// a multiple of ten: 23 becomes 30 and 40 stays 40. No rows, or only empty values, give 0,
    /// which is raised to 10.
    /// </summary>
    public static Maybe<int> GetSpecifiedLengthFromColumnOrCalculateOptimum(DataColumn column, DataTable dt, bool skipOptimisation = false)
    {
        var normalisedClrTypeName = ClrDataType.GetNormalisedClrTypeName(column.DataType);
        if (normalisedClrTypeName != "string")
            return Maybe<int>.None;

        if (column.MaxLength > -1)
            return column.MaxLength;

        if (skipOptimisation)
            return 4000;

        var lengths = dt.AsEnumerable().Select(row =>
        {
            var stringValue = row[column].ToString();
            return stringValue!.Length;
        });
        var maxLength = lengths.Any() ? lengths.Max() : 0;
        maxLength = (int)Math.Ceiling(maxLength / 10.0) * 10;
        if (maxLength == 0) maxLength = 10; // 0 is not supported, make it at least some small value
        return maxLength;
    }

    internal static void AddSyncMomentColumnWithValues(DataTable dataTable, TimeZoneInfo timezone, TimeSpan snapshotDayEnd)
    {
        // The moment is computed once, so every row taking the default shares the same value.
        // SetOrdinal(0) moves the new column ahead of the existing ones.
        var currentTimeInTimeZone = SnapshotMomentCalculator.CalculateMomentWithTimeZone(DateTime.UtcNow, snapshotDayEnd, timezone);
        var syncMomentColumn = new DataColumn("SyncMoment", typeof(DateTime))
        {
            DefaultValue = currentTimeInTimeZone.ToIso8601DateTimeString()
        };
        dataTable.Columns.Add(syncMomentColumn);
        syncMomentColumn.SetOrdinal(0);
    }

    [Obsolete("Consider using ITableDefinition class abstraction.")]
    internal static string GetItemTableName(this IItemEntity item)
    {
        return GetItemTableName(item.Source.Name, item.Name);
    }

    [Obsolete("Consider using ITableDefinition class abstraction.")]
    internal static string QuotedTableNameWithSyncSchema(string itemTableName)
    {
        // Each part is quoted separately, so sync and Sales_Orders become two quoted identifiers
        // joined by a dot.
        return c_syncSchema.QuoteIdentifier() + '.' + itemTableName.QuoteIdentifier();
    }
}
