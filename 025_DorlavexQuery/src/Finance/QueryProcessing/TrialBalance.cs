/*
 * Turns trial-balance profit-and-loss query results into two extra result tables and merges them
 * back into the per-level results. ProcessAdditionalQueries reads the retained earnings info once
 * and shares it with every matching query. Each matching query yields a profit-and-loss table and,
 * when enabled, a current year earnings table built by GetCurrentYearEarnings. MergeQueries must
 * run after it, because it reads only results tagged with the profit-and-loss mode that
 * ProcessAdditionalQueries creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.FS.Handlers.FinancialYearBand;
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing;
using Dorlavex.QueryModels;
using Shared.CQS;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;

namespace Dorlavex.Query.Finance.QueryProcessing
{
    public static class TrialBalance
    {
        /// <summary>
        /// Mode tags set on the results that ProcessAdditionalQueries produces, so later steps such
        /// as MergeQueries can find them.
        /// </summary>
        public const string TRIAL_BALANCE_PROFIT_AND_LOSS = "TRIAL_BALANCE_PROFIT_AND_LOSS";
        public const string TRIAL_BALANCE_CURRENT_YEAR_EARNINGS = "TRIAL_BALANCE_CURRENT_YEAR_EARNINGS";

        public static IEnumerable<AdditionalQueryResult> ProcessAdditionalQueries(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner,
            IEnumerable<AdditionalQueryResult> additional)
        {
            // Read once here and shared by every profit-and-loss query handled by the local
            // function below.
            var retainedEarningsInfo = RetainedEarningsUtilities.GetRetainedEarningsInfo(sqlRunner, request);

            var inputQueryXml = request.InputQueryXml;
            return additional.SelectMany(ProcessAdditionalQueryResult).ToArray();

            IEnumerable<AdditionalQueryResult> ProcessAdditionalQueryResult(AdditionalQueryResult t)
            {
                // Results of any other mode pass through unchanged as a one-item list, so
                // SelectMany keeps them.
                if (t.Query.Mode != "TrialBalancePAndLQueryGenerator")
                {
                    return new List<AdditionalQueryResult> {t};
                }

                // Counts the levels the generated query adds in front of the requested ones. For
                // example, 3 query levels with 1 prepended gives addedLevels 1, and only 2 level
                // columns are used below.
                var addedLevels = QueryXmlUtils.GetPrependedLevels(request.InputQueryXml, t.Query.QueryXml).Count();

                var rawProfitAndLoss = GetGroupedDataTable(t.Query.QueryXml, t.Result, addedLevels);
                var (rawLevels, _, rawMeasures) = GetDataTableInfo(t.Query.QueryXml, t.Result);

                var levelColumnNames = GetLevelColumnNames(rawLevels.Count - addedLevels);

                // The retained earnings rows are merged into the grouped raw table, so the
                // profit-and-loss result carries both.
                var (_, profitAndLoss) = RetainedEarningsUtilities.ProcessRetainedEarningsQuery(
                    inputQueryXml, retainedEarningsInfo, t.Query, t.Result);

                MergeDataTables(rawProfitAndLoss, levelColumnNames, rawMeasures, profitAndLoss);

                // Level is the number of levels left after the added ones are dropped, so
                // MergeQueries can join this result to the level result of the same depth.
                var processedResults = new List<AdditionalQueryResult>
                {
                    new(new AdditionalQuery {Mode = TRIAL_BALANCE_PROFIT_AND_LOSS, Level = levelColumnNames.Count}, rawProfitAndLoss)
                };
                
                var groups = request.FinancialStatementService.FinancialYearBandService.GetFinancialYearBandsByDatabaseID
                    .Handle(new GetFinancialYearBandsByDatabaseIDQuery
                    {
                        DatabaseID = request.DatabaseID
                    });
                
                var financialYearBandsConfigured = groups.Any();

                // Current year earnings are added only when the view asks for them and the
                // database has at least one financial year band.
                if (!request.InputQueryXml.View.FinancialStatement.IncludeCurrentYearEarnings || !financialYearBandsConfigured)
                {
                    return processedResults;
                }

                var currentYearEarningsResult = GetCurrentYearEarnings(retainedEarningsInfo, t.Query, t.Result, addedLevels);
                processedResults.Add(currentYearEarningsResult);

                return processedResults;
            }
        }

        /// <summary>
        /// Rolls profit-and-loss rows up into current year earnings rows, with one row for each
        /// account code and the values of the remaining target levels.
        /// </summary>
        private static AdditionalQueryResult GetCurrentYearEarnings(RetainedEarningsInfo retainedEarningsInfo, AdditionalQuery query, DataTable profitAndLoss,
            int addedLevels)
        {
            var (_, propertyColumns, valueColumns) = GetDataTableInfo(query.QueryXml, profitAndLoss);
            var levelWithColumns = GetLevelWithColumnNames(query.QueryXml);
            var retainedEarningsLevelColumn = levelWithColumns.SingleOrDefault(l => l.Level == retainedEarningsInfo.Dimension)?.ColumnName;
            // Target levels are the query levels after the added ones. The first target level's
            // value is replaced by the account code in the key below.
            var targetLevelWithColumns = GetLevelWithColumnNames(levelWithColumns.Skip(addedLevels).Select(t => t.Level).ToArray());
            // Joins back to the query's own level columns, so key values are read from the source
            // table's columns rather than the renumbered target columns.
            var otherLevelColumnNames = targetLevelWithColumns.Skip(1)
                .Join(levelWithColumns, t => t.Level, s => s.Level, (_, s) => s.ColumnName).ToArray();
            var lastLevel = targetLevelWithColumns.Last().Level;

            // The first key part maps the row's retained earnings dimension value to an account
            // code. It falls back to the default code when that dimension is not a query level or
            // the value has no mapping.
            var rows = profitAndLoss.AsEnumerable()
                .GroupBy(r => new RowKey(new[]
                    {
                        retainedEarningsLevelColumn == null ? retainedEarningsInfo.DefaultAccountCode :
                        retainedEarningsInfo.EntityToAccountCode.TryGetValue(r[retainedEarningsLevelColumn].ToString(), out var accountCode) ?
                        accountCode : retainedEarningsInfo.DefaultAccountCode
                    }
                .Concat(otherLevelColumnNames.Select(c => r[c].ToString()))),
                    (key, rows) =>
                    {
                        var rowArray = rows.ToArray();

                        // The account code is kept before key[0] is overwritten, because the
                        // entity lookup below needs the account code, not the earnings code.
                        var entity = key[0];
                        key[0] = RetainedEarningsUtilities.GetCurrentYearEarningsCode(
                            entity, retainedEarningsInfo.IsSingleAccountCode());

                        var levels = targetLevelWithColumns.Zip(key, (t, v) => new ColumnValueLevel(t.ColumnName, v)).ToArray();
                        var firstRow = rowArray.First();

                        retainedEarningsInfo.AccountCodeToDimensionNameToDimensionEntity[entity].TryGetValue(lastLevel,
                            out var accountDimensionEntity);

                        // With no entity, properties come from the first row. For the Account
                        // dimension they are null when the key holds only the account level. Any
                        // other dimension takes properties from the entity.
                        var properties = accountDimensionEntity == null
                            ? propertyColumns.Select(c => new ColumnValueProperty(c, firstRow[c])).ToArray()
                            : accountDimensionEntity.Dimension == "Account" ? key.Count == 1
                                      ? propertyColumns.Select(c => new ColumnValueProperty(c, null)).ToArray()
                                      : propertyColumns.Select(c => new ColumnValueProperty(c, firstRow[c])).ToArray() : //handles the restated case
                                  propertyColumns.Select(c => new ColumnValueProperty(c, accountDimensionEntity.PropertiesByName[c]))
                                      .ToArray();

                        // Each measure is the sum of that column over every row in the group, read
                        // as double.
                        var measures = valueColumns.Select(c =>
                            new ColumnValueMeasure(c, rowArray.Sum(r => r.Field<double>(c)))).ToArray();

                        return new RowData(levels, properties, measures);
                    });

            var newDataTable = GetGroupedDataTableStructure(query.QueryXml, profitAndLoss, addedLevels);

            foreach (var row in rows)
            {
                AddDataRow(newDataTable, row);
            }

            // Level drops the added levels, for example 3 − 1 = 2, matching the profit-and-loss
            // result.
            return new AdditionalQueryResult(new AdditionalQuery
                {
                    Mode = TRIAL_BALANCE_CURRENT_YEAR_EARNINGS,
                    Level = query.Level - addedLevels
                },
                newDataTable);
        }
        
        public static void MergeQueries(IQueryRequest request, IEnumerable<LevelQueryResult> levels, IList<AdditionalQueryResult> additional)
        {
            var profitAndLossQueries = additional.Where(q => q.Query.Mode == TRIAL_BALANCE_PROFIT_AND_LOSS).ToArray();
            // Pairs each level result with the profit-and-loss result of the same level number.
            // Levels without a match are left untouched.
            var merged = levels.Join(profitAndLossQueries, l => l.Query.Level, r => r.Query.Level, (l, r) => (l, r)).ToArray();

            foreach (var (level, profitAndLoss) in merged)
            {
                MergeQueries(request, level, profitAndLoss);
            }
        }

        private static void MergeQueries(IQueryRequest request, LevelQueryResult level, AdditionalQueryResult profitAndLoss)
        {
            var levelColumnNames = GetLevelColumnNames(level.Query.Level.GetValueOrDefault());
            var propertyColumns = level.Query.QueryXml.Columns.Select(c => c.Header).ToArray();

            // With the NoSales filter, nothing is merged. Level rows whose key has no
            // profit-and-loss row are removed instead.
            if (request.InputQueryXml.View.Filter == "NoSales")
            {
                var keySelector = MakeRowKeySelector(levelColumnNames);
                // ToDictionary throws if two profit-and-loss rows share the same level key.
                var noActivityProfitAndLossKeys = profitAndLoss.Result.AsEnumerable().ToDictionary(keySelector, r => r);
                // The rows to remove are copied with ToArray first, so removing them does not
                // change the collection being enumerated.
                foreach (var row in level.Result.AsEnumerable().Where(row => !noActivityProfitAndLossKeys.ContainsKey(keySelector(row))).ToArray())
                {
                    level.Result.Rows.Remove(row);
                }

                return;
            }

            // Otherwise the profit-and-loss rows are merged into the level table, matched on level
            // columns and carrying the level query's column headers as properties.
            MergeDataTables(level.Result, levelColumnNames, propertyColumns, profitAndLoss.Result);
        }
    }
}
