/*
 * Adds calculated statement rows to result tables that are already grouped by the query's levels.
 * AddCalculatedRows picks the result tables that include the statement level, groups each table's
 * rows by the other levels, and evaluates every Calculation detail's expression with NCalc once
 * per measure column. Expression parameters come from three places: the data rows of ordinary
 * details, calculated rows produced earlier in the same group, and keyword data matched to
 * function calls. The constructor reorders Statement.Details topologically, and calculated details
 * can only see calculated rows that were produced before them. AddGroupRow is a separate entry
 * point that sums measures from one table into group rows of another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.FS.Calculation.Expressions;
using Dorlavex.FS.Handlers.GetTopologicallyOrderedDetails;
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing.Finance;
using Dorlavex.QueryModels;
using Shared.Extensions;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;

namespace Dorlavex.Query.Finance.Statement
{
    // Responsible for adding calculated rows to result sets
    // This class keeps context to make it less awkward to call these methods

    // Interpretation methods are in Dorlavex.Query.Finance.Statement.ExpressionKeywords (identifier replacements)
    // Parsing logic is in Dorlavex.FS.Calculation.Expressions classes

    internal class StatementRows
    {
        // Neutral element for nullable value types
        internal const double ZERO = 0;

        /// <summary>
        /// Replaces statement.Details in place on the caller's object with the topologically
        /// ordered list, so every later pass walks dependencies before the details that use them.
        /// </summary>
        public StatementRows(IQueryFlags queryFlags, StatementWithDetails statement, IDictionary<int, DataTable> levelDataTables, IList<Column> baseMeasureColumns, QueryXml originalQuery, IList<ExpressionCalculationData> expressionCalculationDataList, Dorlavex.Database.Metadata.DatabaseMetadata databaseMetadata)
        {
            QueryFlags = queryFlags;
            Statement = statement;
            Statement.Details = ((IEnumerable<StatementDetail>)new StatementCalcuationService().GetTopologicallyOrderedDetails.Handle(new GetTopologicallyOrderedDetailsQuery { OriginalDetailsList = statement.Details })).ToList();
            LevelDataTables = levelDataTables;
            ExpressionCalculationDataList = expressionCalculationDataList;
            OriginalQuery = originalQuery;
            BaseMeasureColumns = baseMeasureColumns;
            DatabaseMetadata = databaseMetadata;
        }

        private QueryXml OriginalQuery { get; }
        private Dorlavex.Database.Metadata.DatabaseMetadata DatabaseMetadata { get; }

        private IQueryFlags QueryFlags { get; }
        private StatementWithDetails Statement { get; }
        private IDictionary<int, DataTable> LevelDataTables { get; }
        private IList<ExpressionCalculationData> ExpressionCalculationDataList { get; }
        private IList<Column> BaseMeasureColumns { get; }

        /// <summary>
        /// The extra details go after the statement's own Calculation details, so they can read
        /// rows built from those details, but not the other way round.
        /// </summary>
        public void AddCalculatedRows(bool includeDependencies = false, IEnumerable<StatementDetail> extraDetails = null)
        {
            var tables = GetStatementDataTables();

            var calcDetails = Statement.Details
                .Where(def => def.Type == nameof(Dorlavex.Constants.FinancialStatements.StatementDetailTypes.Calculation))
                .ToArray();

            if (extraDetails != null)
                calcDetails = calcDetails
                    .Concat(extraDetails)
                    .ToArray();

            foreach (var (table, levels) in tables)
                GenerateCalculatedRows(calcDetails, includeDependencies, (table, levels));
        }

        /// <summary>
        /// Pairs each level table with the first N query dimensions, where N is its dictionary key,
        /// and returns them shallowest first. For example, with dimensions [A, B, C], key 2 gives
        /// levels [A, B].
        /// </summary>
        public IEnumerable<(DataTable Table, string[] Levels)> GetStatementDataTables()
        {
            // These all need to be tables being shown in the result set.
            // That means they've all been decided by the left/top levels of the result set.
            var levels = QueryXmlUtils.GetDimensions(OriginalQuery);
            var tables = LevelDataTables
                .Select(p => (Value: p.Value, Levels: levels.Take(p.Key).ToArray()))
                .OrderBy(t => t.Levels.Length);

            var statementDimension = Statement.TopLevelDimension;
            // With no statement dimension, every table is eligible and only the shallowest one is
            // kept unless CalculationLevels is set.
            if (statementDimension == null)
                return tables.Take(OriginalQuery.View.FinancialStatement.CalculationLevels ? int.MaxValue : 1).ToArray();

            // Single throws unless exactly one metadata dimension has the statement dimension's
            // name.
            var parentDimension = DatabaseMetadata.Dimensions.Single(d => d.Name == statementDimension).Parent;

            // A table is kept only if it has the statement dimension and the parent dimension does
            // not appear at or after it. For example, with statement dimension B whose parent is
            // P, levels [A, B, C] pass and [A, B, P] fail.
            return tables
                .Where(t =>
                    t.Levels.Contains(statementDimension)
                    && t.Levels
                        .SkipWhile(l => l != statementDimension)
                        .All(l => l != parentDimension)
                )
                .Take(OriginalQuery.View.FinancialStatement.CalculationLevels ? int.MaxValue : 1)
                .ToArray();
        }

        /// <summary>
        /// Adds rows to the given table in place. When dependencies are included, the helper
        /// details are put first so their rows exist before any detail refers to them.
        /// </summary>
        private void GenerateCalculatedRows(IList<StatementDetail> details, bool includeDependencies, (DataTable DataTable, IList<string> Levels) dataTableWithLevels)
        {
            if (includeDependencies)
                details = GetAdditionalDetails().Concat(details).ToArray();

            var (dataTable, levels) = dataTableWithLevels;
            var columnNames = dataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName);
            var levelColumnNames = GetLevelWithColumnNames(levels);
            // Property columns are whatever is neither a level column nor a base measure. Their
            // values are copied from the group's first row into each calculated row.
            var propertyColumnNames = columnNames
                .Except(levelColumnNames.Select(t => t.ColumnName))
                .Except(BaseMeasureColumns.Select(c => c.ColumnName))
                .ToArray()
            ;
            // Single throws if the statement's top-level dimension is not among this table's
            // levels.
            var statementLevelColumnName = levelColumnNames.Single(t => t.Level == Statement.TopLevelDimension);

            // ToDictionary throws on a repeated identifier. Only the statement's own details are
            // entered here, not the helper details from GetAdditionalDetails.
            var identifierToDetail = Statement.Details.ToDictionary(d => d.Identifier);
            // Rows are grouped by every level except the statement level, so each group holds one
            // combination of the other levels across all statement details.
            var groupLevels = levels
                .Where(l => l != Statement.TopLevelDimension)
                .ToArray();

            var keySelector = MakeRowKeySelector(GetColumnNames(levelColumnNames, groupLevels));

            // GroupBy buffers the whole table the first time the rows are enumerated, so rows
            // added in the loop below are never regrouped or reused as input.
            var rows = dataTable.AsEnumerable()
                .GroupBy(keySelector)
                .SelectMany(group => GetCalculatedRowData(OriginalQuery, identifierToDetail, levelColumnNames, statementLevelColumnName, propertyColumnNames, BaseMeasureColumns, details, groupLevels, group.Key, group.ToArray(), ExpressionCalculationDataList));

            foreach (var row in rows)
                AddDataRow(dataTable, row);
        }

        /// <summary>
        /// Builds one RowData per calculated detail for a single group. The list passed through
        /// Aggregate is also the calcRows that later details read, which is why the input order
        /// decides which calculated values are visible.
        /// </summary>
        private static IEnumerable<RowData> GetCalculatedRowData(
            QueryXml originalQuery,
            IDictionary<string, StatementDetail> identifierToDetail,
            IList<LevelColumnName> levelColumnNames, // All levels that exist
            LevelColumnName statementLevelColumnName,
            IEnumerable<string> propertyColumnNames,
            IList<Column> measureColumns,
            IEnumerable<StatementDetail> calcDetails,
            IEnumerable<string> keyLevels,
            RowKey key,
            IEnumerable<DataRow> rows,
            IEnumerable<ExpressionCalculationData> expressionCalculationData)
        {
            // Zip relies on the key values being in the same order as keyLevels, which the key
            // selector built from those levels provides.
            var groupLevelValues = keyLevels.Zip(key, (l, v) => new LevelValue(l, v)).ToArray();

            return calcDetails.Aggregate(new List<RowData>(), (acc, detail) =>
            {
                // The levels that should have values are the level that the statement is calculated on and any levels below it
                var columnNameValueLevels = GetLevelColumnNameValues(levelColumnNames, groupLevelValues, statementLevelColumnName.Level, detail);

                // rows.First() is safe here because GroupBy never yields an empty group.
                var columnNameValueProperties = propertyColumnNames.Select(n => new ColumnValueProperty(n, rows.First()[n]));

                var columnNameValueMeasures = GetMeasureColumnNameValues(originalQuery, identifierToDetail, statementLevelColumnName, measureColumns, groupLevelValues, detail, rows, acc, expressionCalculationData);

                acc.Add(new RowData(
                    columnNameValueLevels.ToArray(),
                    columnNameValueProperties.ToArray(),
                    columnNameValueMeasures.ToArray()));

                return acc;
            });
        }

        /// <summary>
        /// The statement level column receives the detail's Name, and the other level columns keep
        /// the group's values.
        /// </summary>
        private static IEnumerable<ColumnValueLevel> GetLevelColumnNameValues(
            IEnumerable<LevelColumnName> levelColumnNames,
            IEnumerable<LevelValue> groupLevelValues,
            string statementLevel,
            StatementDetail detail)
        {
            var extendedGroupLevelValues = groupLevelValues.Concat(new[] { new LevelValue(statementLevel, detail.Name) });
            return QueryProcessing.Utilities.GetLevelColumnNameValues(levelColumnNames, extendedGroupLevelValues);
        }

        /// <summary>
        /// Returns one value per measure column by evaluating the detail's expression against a
        /// per-identifier map of column values.
        /// </summary>
        private static IEnumerable<ColumnValueMeasure> GetMeasureColumnNameValues(
            QueryXml originalQuery,
            IDictionary<string, StatementDetail> identifierToDetail,
            LevelColumnName statementLevelColumnName,
            IList<Column> measureColumns,
            IList<LevelValue> groupLevelValues,
            StatementDetail detail,
            IEnumerable<DataRow> rows,
            IEnumerable<RowData> calcRows,
            IEnumerable<ExpressionCalculationData> expressionCalculationData)
        {
            var (levelColumnName, statementColumnName) = statementLevelColumnName;

            // The maps are containing all measure - value pairs for each identifier.
            // Example: {"FY1":{"DetailsSwSplitView.ConsolidatedBalance":3064},"Actual":{"DetailsSwSplitView.ConsolidatedBalance":1983}, "StatisticalStreamCalculation": {"StatName": 12345}}

            // Handles keyword/identifier based expressions (Expression in StatementDetails)
            var identifierMeasures = GetKeywordIdentifierMeasures(detail, identifierToDetail, statementColumnName, measureColumns, rows, calcRows)
                    // Handles function/keyword based expressions (ParsedExpression)
                    .Concat(GetFunctionIdentifierMeasures(originalQuery, detail, groupLevelValues, levelColumnName, measureColumns, expressionCalculationData))
                    .ToDictionary(t => t.Item1, t => t.Item2);

            // One NCalc expression is shared by all columns of this detail. Every parameter is
            // assigned again before each column is evaluated, so values from one column never
            // carry over into another.
            var ncalcExpression = new NCalc.Expression(detail.Expression, NCalc.ExpressionOptions.NoCache);

            return measureColumns.Select(column =>
            {
                foreach (var (identifier, colValues) in identifierMeasures)
                {
                    // A missing column becomes 0. For example, "[X] + [Y]" with X = {M: 3} and Y =
                    // {} evaluates to 3 for column M.
                    if (!colValues.TryGetValue(column.ColumnName, out var result))
                        result = ZERO;
                    ncalcExpression.Parameters[identifier] = result;
                }

                var theResult = Convert.ToDouble(ncalcExpression.Evaluate());

                return new ColumnValueMeasure(column.ColumnName, theResult);
            });
        }

        /// <summary>
        /// Maps each distinct keyword in the expression to column values. Identifiers that are not
        /// details go through GetKeywordFunctionResult. Ordinary details read their data row, and
        /// calculated details read rows already built for this group.
        /// </summary>
        private static IEnumerable<(string, IDictionary<string, double>)> GetKeywordIdentifierMeasures(StatementDetail detail, IDictionary<string, StatementDetail> identifierToDetail, string statementColumnName, IEnumerable<Column> measureColumns, IEnumerable<DataRow> rows, IEnumerable<RowData> calcRows)
        {
            return detail.ParsedExpression.Keywords.Select(k => k.Content).Distinct().Select(identifier =>
                {
                    IDictionary<string, double> result;

                    if (!identifierToDetail.TryGetValue(identifier, out var idDetail))
                    {
                        result = GetKeywordFunctionResult(identifier, measureColumns);

                        return (identifier, result);
                    }

                    if (!idDetail.IsCalculation)
                    {
                        // The match is on the text of the statement column against the detail's
                        // Name. SingleOrDefault throws if the group has more than one such row,
                        // and a missing row yields zeros.
                        var row = rows.SingleOrDefault(r => r[statementColumnName].ToString() == idDetail.Name);

                        if (row == null)
                        {
                            result = GetDefaultMeasureColumnNameValues(measureColumns);
                        }
                        else
                        {
                            // A null measure cell is read as 0.
                            result = measureColumns.ToDictionary(c => c.ColumnName, c => row.Field<double?>(c.ColumnName) ?? ZERO);
                        }
                    }
                    else if (idDetail.IsCalculation)
                    {
                        // Only calculated rows produced earlier in the same group can be found
                        // here. A detail that is not yet computed reads as zeros instead of
                        // failing.
                        var row = calcRows.SingleOrDefault(r => r.Levels.Single(t => t.ColumnName == statementColumnName).Value == idDetail.Name);
                        result = row != null
                            ? row.Measures.ToDictionary(t => t.ColumnName, t => t.Value)
                            : GetDefaultMeasureColumnNameValues(measureColumns);
                    }
                    else
                    {
                        result = GetKeywordFunctionResult(identifier, measureColumns);
                    }

                    return (identifier, result);
                }
            );
        }

        /// <summary>
        /// Function calls with identical text are grouped, and only the first one is used to find
        /// keyword data. The same value therefore fills every occurrence in the expression.
        /// </summary>
        private static IEnumerable<(string, IDictionary<string, double>)> GetFunctionIdentifierMeasures(
            QueryXml originalQuery,
            StatementDetail detail,
            IList<LevelValue> groupLevelValues,
            string statementLevel,
            IEnumerable<Column> measureColumns,
            IEnumerable<ExpressionCalculationData> expressionCalculationData)
        {
            return detail.ParsedExpression.FunctionCalls
                .GroupBy(fc => fc.Content)
                .Select(g =>
                {
                    var identifier = g.Key;
                    var functionCall = g.First();
                    var keywordData = GetAssociatedKeywordData(expressionCalculationData, functionCall);

                    // The type of the matched data chooses the evaluator. When nothing matches,
                    // GetAssociatedKeywordData returns null, which falls to the default case and
                    // gives zeros.
                    switch (keywordData)
                    {
                        case AccountEntityData accKeywordData:
                            var accountResult = ExpressionKeywords.Account.Evaluate(accKeywordData, groupLevelValues, measureColumns);
                            return (identifier, accountResult);
                        case BalanceSheetEntityData bsKeywordData:
                            var balanceResult = ExpressionKeywords.Balance.Evaluate(originalQuery, statementLevel, bsKeywordData, groupLevelValues, functionCall, measureColumns);
                            return (identifier, balanceResult);
                        case StatisticalStreamData statsKeywordData:
                            var statsResult = ExpressionKeywords.Statistical.Evaluate(statsKeywordData, groupLevelValues, measureColumns, identifier);
                            return (identifier, statsResult);
                        default:
                            return (identifier, GetDefaultMeasureColumnNameValues(measureColumns));
                    }
                });
        }

        // Handles grouping of specified levels in a Calculation statement.
        public static void AddGroupRow((DataTable DataTable, IList<string> Levels) target, (DataTable DataTable, IList<string> Levels) other, (string Level, string LevelValue, IEnumerable<string> MeasureColumnNames) row)
        {
            // row names the level that receives the fixed value, the value itself, and the measure
            // columns to fill.
            var (rowLevel, rowLevelValue, rowMeasureColumnNames) = row;
            var (dataTable, levels) = target;

            var targetLevelColumnNames = GetLevelWithColumnNames(levels);
            var (sourceDataTable, _) = other;
            var sourceLevelColumnNames = GetLevelWithColumnNames(other.Levels);
            var groupLevels = levels
                .Where(l => l != rowLevel)
                .ToArray();

            var targetGroupKeySelector = MakeRowKeySelector(GetColumnNames(targetLevelColumnNames, groupLevels));
            var sourceGroupKeyNames = GetColumnNames(sourceLevelColumnNames, groupLevels);
            var sourceGroupKeySelector = MakeRowKeySelector(sourceGroupKeyNames);
            // One new row is made for each distinct key of the target's other levels. ToArray
            // builds every row before any is added, so the table being enumerated is not changed
            // during the loop.
            foreach (var d in dataTable.AsEnumerable()
                .GroupBy(targetGroupKeySelector)
                .Select(g => g.Key)
                .Select(key =>
                {
                    // The target's group levels are looked up by name in the source table's level
                    // columns. Every group level must therefore also exist in the source.
                    var ls = groupLevels.Zip(key, (l, v) => new LevelValue(l, v)).Concat(new[] { new LevelValue(rowLevel, rowLevelValue) });
                    var levelColumnNameValues = QueryProcessing.Utilities.GetLevelColumnNameValues(targetLevelColumnNames, ls);

                    // A source row counts only when its key over the same group levels matches the
                    // target key.
                    var sourceRows = sourceDataTable.AsEnumerable().Where(r => sourceGroupKeySelector(r) == key);

                    var measures = rowMeasureColumnNames.Select(columnName =>
                            {
                                // A requested measure that the source table lacks is written as 0
                                // rather than throwing.
                                if (!sourceDataTable.Columns.Contains(columnName))
                                    return new ColumnValueMeasure(columnName, ZERO);

                                // Null cells add 0. For example, source values 5, null and 2 sum
                                // to 7.
                                return new ColumnValueMeasure(columnName, sourceRows.Sum(r => r.Field<double?>(columnName) ?? ZERO));
                            }
                        );
                    return new RowData(levelColumnNameValues, measures);
                })
                .ToArray())
                AddDataRow(dataTable, d);
        }

        // DaysInPeriod is the only keyword that is not handled within NCalc yet.
        private IEnumerable<StatementDetail> GetAdditionalDetails()
        {
            // Builds helper details whose expressions refer only to themselves, so their keyword
            // or function values become rows of their own.
            var additions = new List<StatementDetail>();

            const string DaysInPeriod = nameof(DaysInPeriod);
            var expressionIdentifiers = Statement.Details.SelectMany(def => def.DependencyIdentifiers).Distinct();
            // This match ignores case, while GetKeywordFunctionResult compares with exact case.
            // The helper detail is not put into identifierToDetail, so evaluating its expression
            // sends it to GetKeywordFunctionResult.
            if (expressionIdentifiers.Contains(DaysInPeriod, StringComparer.InvariantCultureIgnoreCase))
                additions.Add(new StatementDetail
                {
                    Name = DaysInPeriod,
                    Expression = $"[{DaysInPeriod}]",
                    DependencyIdentifiers = { DaysInPeriod },
                    Identifier = DaysInPeriod, // Statement detail identifiers should be stored as-is for now. (All keyword data objects being single quoted.)
                });

            // Adds one helper detail for each distinct function call text across every detail that
            // has a parsed expression. Its expression "[name]" makes the row's value that call's
            // result.
            var functionNames = Statement.Details
                .Where(def => def.ParsedExpression != null)
                .SelectMany(def => def.ParsedExpression.FunctionCalls.Select(fc => fc.Content))
                .Distinct()
                .Select(name => new StatementDetail
                {
                    Name = name,
                    Expression = $"[{name}]",
                    Identifier = name, // Statement detail identifiers should be stored as-is for now. (All keyword data objects being single quoted.)
                });
            additions.AddRange(functionNames);

            return additions;
        }

        private static IDictionary<string, double> GetKeywordFunctionResult(string identifier, IEnumerable<IColumn> columns)
        {
            // Only an exact, case-sensitive match is treated as the DaysInPeriod keyword. Every
            // other unknown identifier gives zeros.
            if (identifier == "DaysInPeriod")
                return ExpressionKeywords.DaysInPeriod.Evaluate(columns);

            return GetDefaultMeasureColumnNameValues(columns);
        }

        private static ExpressionCalculationData GetAssociatedKeywordData(IEnumerable<ExpressionCalculationData> expressionCalculationDataList, FunctionCallStatement functionCall)
        {
            // First throws if the function call has no parameters.
            var firstParam = functionCall.Parameters.First();

            // The first matching data object wins. stat and avg accept any statistical stream
            // data, without comparing parameters.
            return expressionCalculationDataList.FirstOrDefault(streamData =>
            {
                switch (functionCall.FunctionName)
                {
                    case "stat":
                    case "avg":
                        return streamData is StatisticalStreamData;
                    case "bal":
                        // A bal call matches only when both the statement name and the entity type
                        // derived from its parameters are equal.
                        var entityType = BalanceSheetEntityTypes.GetEntityType(functionCall.Parameters);
                        return streamData is BalanceSheetEntityData bsEntityData
                            && bsEntityData.StatementName == firstParam
                            && bsEntityData.EntityType == entityType;
                    case "acc":
                        return streamData is AccountEntityData accountData
                            && accountData.AccountCode == firstParam;
                    default:
                        return false;
                }
            });
        }

        // Because there's inevitable cases where there are no values, but we need at least 0s to do calculations with
        private static IDictionary<string, double> GetDefaultMeasureColumnNameValues(IEnumerable<IColumn> columns)
            => columns.ToDictionary(c => c.ColumnName, _ => ZERO);
    }
}
