/*
 * Builds retained-earnings rows for a financial query out of a table of current-year-earnings
 * rows. GetRetainedEarningsInfo loads the retained-earnings mapping and the account entity details
 * into a RetainedEarningsInfo, which ProcessRetainedEarningsQuery then uses along with the data
 * table. Rows are grouped by their non-account levels, and each group is resolved to an account
 * code. The groups are then regrouped by the resulting retained-earnings level values and their
 * measures netted. Each result becomes a negated retained-earnings row, optionally followed by a
 * current-year-earnings row.
 */
namespace Dorlavex.Query.Finance.Utilities;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using JetBrains.Annotations;
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing;
using Dorlavex.QueryModels;
using Shared.CQS;
using static QueryXmlUtils;
using static QueryProcessing.Utilities;
using MultiLingual.LanguageResources;

/// <summary>
/// Utility methods for retained earnings.
/// </summary>
public static class RetainedEarningsUtilities
{
    /// <summary>
    /// Resolves the account code for one group of rows. It reads the group's value for the
    /// configured dimension, then maps that entity to an account code, falling back to
    /// DefaultAccountCode when the dimension or the entity has no entry.
    /// </summary>
    private static string? GetAccountCode(RetainedEarningsInfo retainedEarningsInfo, IDictionary<string, string> groupLevelToValue)
    {
        groupLevelToValue.TryGetValue(retainedEarningsInfo.Dimension ?? string.Empty, out var value);
        return !retainedEarningsInfo.EntityToAccountCode.TryGetValue(value ?? string.Empty,
                   out var accountCode)
            ? retainedEarningsInfo.DefaultAccountCode
            : accountCode;
    }

    /// <summary>
    /// Gets information about retained earnings for the account entities in the database.
    /// </summary>
    /// <param name="sqlRunner"> The lightweight SQL runner. </param>
    /// <param name="request"> The query request. </param>
    public static RetainedEarningsInfo? GetRetainedEarningsInfo(IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner, IQueryRequest request)
    {
        var retainedEarnings = GetRetainedEarnings(request);

        // Entity details are fetched once per distinct mapped account code, so several entities
        // sharing one account trigger a single lookup.
        var entityInformation = EntityUtilities.GetAccountEntityInfo(sqlRunner, request.DatabaseMetadata, retainedEarnings.Mappings.Select(m => m.AccountCode).Distinct().ToArray())
            .ToArray();

        // Single throws unless exactly one mapping has a blank entity, so the mapping must define
        // exactly one default account code.
        var defaultAccountCode = retainedEarnings.Mappings.Single(m => string.IsNullOrWhiteSpace(m.Entity))
            .AccountCode;

        // Blank-entity mappings are excluded here, and ToDictionary throws if two mappings name
        // the same entity.
        var entityToAccountCode = retainedEarnings.Mappings.Where(m => !string.IsNullOrWhiteSpace(m.Entity))
            .ToDictionary(m => m.Entity, m => m.AccountCode);

        // Keyed by the entity's own code, which is what GetAccountCode returns, so the lookup in
        // ProcessRetainedEarningsQuery can find each resolved account code.
        var accountCodeToDimensionNameToDimensionEntity = entityInformation.ToDictionary(e => e.DimensionEntity.Code, e => e.EntitiesByDimension);

        var retainedEarningsInfo = new RetainedEarningsInfo(retainedEarnings.Dimension, entityToAccountCode, defaultAccountCode!,
            accountCodeToDimensionNameToDimensionEntity);

        return retainedEarningsInfo;
    }

    /// <summary>
    /// Gets the Retained Earnings mapping.
    /// </summary>
    /// <param name="request"> The query request. </param>
    public static IRetainedEarnings GetRetainedEarnings(IQueryRequest request)
    {
        return request.FinancialStatementService.RetainedEarningsMappingService.GetRetainedEarningsMapping(request.DatabaseID,
            request.DatabaseMetadata.RetainedEarningsCode);
    }

    /// <summary>
    /// Processes the &lt;RetainedEarnings /&gt; query.
    /// </summary>
    /// <param name="inputQueryXml">The input query XML.</param>
    /// <param name="retainedEarningsInfo">The Retained Earnings info.</param>
    /// <param name="query">The query.</param>
    /// <param name="currentYearEarningsDataTable">The data table.</param>
    /// <param name="includeCurrentYearEarnings">
    /// If true this will create a row in addition to the Retained Earnings rows with the net of all the
    /// Current Year Earnings rows.
    /// </param>
    /// <returns>The additional query result.</returns>
    public static AdditionalQueryResult ProcessRetainedEarningsQuery(
        QueryXml inputQueryXml,
        RetainedEarningsInfo retainedEarningsInfo,
        AdditionalQuery query,
        DataTable currentYearEarningsDataTable,
        bool includeCurrentYearEarnings = false)
    {
        // The levels prepended by the input query are grouped away, so the output has that many
        // fewer levels.
        var levelsToGroupBy = inputQueryXml.GetPrependedLevels(query.QueryXml).Count();

        var levelWithColumnNames = GetLevelWithColumnNames(query.QueryXml);

        // Only the levels after the prepended ones become columns of the result rows.
        var targetLevelColumns = GetLevelWithColumnNames(levelWithColumnNames.Skip(levelsToGroupBy)
            .Select(t => t.Level)
            .ToArray());

        var (_, propertyColumnNames, valueColumnNames) = GetDataTableInfo(query.QueryXml, currentYearEarningsDataTable);

        // The key covers only levels outside the account dimensions, so rows differing only by
        // account fall into one group.
        var (rowKeySelector, decoder) = MakeRowKeySelectorAndDecoder(levelWithColumnNames.Where(t => !retainedEarningsInfo.AccountDimensions.Contains(t.Level))
            .ToArray());

        // group by the dimensions that aren't included in the Account dimension
        IEnumerable<(ColumnValueLevel[] retainedEarningsColumns, ColumnValueLevel[] currentYearEarningsColumns, ColumnValueProperty[] properties,
            ColumnValueMeasure[] measures)> groupsByNonAccountColumnNames = currentYearEarningsDataTable.AsEnumerable()
            .GroupBy(rowKeySelector, (key, rows) =>
            {
                // Decodes the group key back into level-to-value pairs, so the account code and
                // level columns can be looked up by level name.
                var groupLevelToValue = decoder(key).ToDictionary(t => t.Level, t => t.Value);
                var accountCode = GetAccountCode(retainedEarningsInfo, groupLevelToValue);
                // The indexer throws if the resolved account code had no entity information
                // returned by GetRetainedEarningsInfo.
                var accountDimensionNameToEntity = retainedEarningsInfo.AccountCodeToDimensionNameToDimensionEntity[accountCode];

                var (retainedEarningsColumns, currentYearEarningsColumns) =
                    GetRetainedEarningsAndCurrentYearEarningsLevelColumnNames(targetLevelColumns, groupLevelToValue, accountDimensionNameToEntity,
                        retainedEarningsInfo.IsSingleAccountCode());

                var rowArray = rows.ToArray();
                var firstRow = rowArray.First();
                // Property values come from the account dimension entity when the view's dimension
                // is an account dimension; otherwise they are copied from the group's first row.
                accountDimensionNameToEntity.TryGetValue(query.QueryXml.View.Dimension, out var accountDimensionEntity);

                var properties = propertyColumnNames.Select(c => new ColumnValueProperty(c, accountDimensionEntity?.PropertiesByName[c] ?? firstRow[c]))
                    .ToArray();

                var measures = GetCurrentYearEarningsMeasureValues(valueColumnNames, rowArray)
                    .ToArray();

                return (retainedEarningsColumns.ToArray(), currentYearEarningsColumns.ToArray(), properties, measures);
            });

        // add the rows NETing the values for each grouped element
        IEnumerable<(ColumnValueLevel[] retainedEarningsColumns, ColumnValueLevel[] currentYearEarningsColumns, ColumnValueProperty[] properties,
            ColumnValueMeasure[] measures)> groupsByNonAccountColumnNamesWithValuesNetted = groupsByNonAccountColumnNames.GroupBy(t =>
                new RowKey(t.retainedEarningsColumns.Select(y => y.Value))) // need to re-group by the retained earnings columns
            .Select(_ =>
            {
                // Distinct non-account groups can resolve to identical retained-earnings level
                // values, so they are merged here. Columns and properties are taken from the first
                // group.
                var rows = _.ToArray();
                var (retainedEarningsColumns, currentYearEarningsColumns, properties, _) = _.First();

                // Measures are summed position by position across the groups, which relies on
                // every group listing its measures in the same column order. For example, [100,
                // 20] and [-30, 5] net to [70, 25].
                var netMeasures = rows.Select(t => t.measures.AsEnumerable())
                    .Aggregate((l, r) => l.Zip(r, (c, d) => c with { Value = c.Value + d.Value }))
                    .ToArray();

                return (retainedEarningsColumns, currentYearEarningsColumns, properties, netMeasures);
            });

        // make results table
        var resultTable = GetGroupedDataTableStructure(query.QueryXml, currentYearEarningsDataTable, levelsToGroupBy);

        // Both groupings are deferred, so the grouping, lookups and netting all run during this
        // loop.
        foreach (var t in groupsByNonAccountColumnNamesWithValuesNetted)
        {
            var (retainedEarningsColumns, currentYearEarningsColumns, properties, measures) = t;

            // The retained-earnings row carries the netted measures with their sign flipped, so
            // the net [70, 25] is written as [-70, -25].
            AddDataRow(resultTable,
                new(retainedEarningsColumns,
                    properties,
                    measures.Select(t => t with { Value = t.Value * -1 })));

            // The optional current-year-earnings row keeps the unnegated measures, so together the
            // two rows sum to zero.
            if (includeCurrentYearEarnings)
            {
                AddDataRow(resultTable, new(currentYearEarningsColumns, measures));
            }
        }

        // The result reports a level reduced by the number of prepended levels that were grouped
        // away.
        var resultQuery = new AdditionalQuery
        {
            Mode = query.Mode,
            Level = query.Level - levelsToGroupBy,
        };

        return new(resultQuery, resultTable);
    }

    [Pure]
    private static (IEnumerable<ColumnValueLevel> retainedEarningsColumns, IEnumerable<ColumnValueLevel> currentYearEarningsColumns)
        GetRetainedEarningsAndCurrentYearEarningsLevelColumnNames(IList<LevelColumnName> targetLevelColumns,
            IReadOnlyDictionary<string, string> groupLevelToValue,
            IDictionary<string, DimensionEntity> accountDimensionNameToEntity, bool isSingleAccountCode)
    {
        // Target levels that the group key lacks belong to the account dimension, so their value
        // is the code of the entity mapped for that level. The indexer throws if no such entity
        // exists.
        ColumnValueLevel MakeRetainedEarningsColumns(LevelColumnName t)
        {
            if (!groupLevelToValue.TryGetValue(t.Level, out var value))
            {
                // if it isn't in the group by level it is in the account dimension
                // so just take the first account
                value = accountDimensionNameToEntity[t.Level].Code;
            }

            return new(t.ColumnName, value);
        }

        // Both sequences are lazy selects, and the caller materialises them with ToArray inside
        // the grouping.
        IEnumerable<ColumnValueLevel> retainedEarningsCurrentYearEarningsLevelColumns = targetLevelColumns.Select(MakeRetainedEarningsColumns);

        IEnumerable<ColumnValueLevel> currentYearEarningsLevelColumns = targetLevelColumns.Select(t =>
        {
            if (!groupLevelToValue.TryGetValue(t.Level, out var value))
            {
                // if it isn't in the group by level it is in the account dimension
                // so just take the first account
                value = accountDimensionNameToEntity[t.Level].Code;
            }

            // Only the level named "Account" is relabelled as current-year earnings; every other
            // level keeps the same value as the retained-earnings row.
            return new ColumnValueLevel(t.ColumnName, t.Level == "Account"
                ? GetCurrentYearEarningsCode(value, isSingleAccountCode)
                : value);
        });

        return (retainedEarningsCurrentYearEarningsLevelColumns, currentYearEarningsLevelColumns);
    }

    [Pure]
    public static string GetCurrentYearEarningsCode(string code, bool isSingleAccountCode)
    {
        // With a single account code, the label alone names the row. Otherwise the code is
        // prefixed, so code "3000" gives "3000 " followed by the label.
        return isSingleAccountCode
            ? Language.CurrentYearEarnings
            : $"{code} {Language.CurrentYearEarnings}";
    }

    /// <summary>
    /// Sums each value column over all rows of the group. Field&lt;double&gt; throws on a DBNull
    /// cell, so every value cell must hold a number.
    /// </summary>
    private static IEnumerable<ColumnValueMeasure> GetCurrentYearEarningsMeasureValues(ICollection<string> valueColumnNames, DataRow[] rowArray)
    {
        // net and sum up the column values
        return valueColumnNames.Select(n => new ColumnValueMeasure(n, rowArray.Sum(row => row.Field<double>(n)))).ToArray();
    }
}
