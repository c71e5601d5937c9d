/*
 * Turns the per-level query results of a financial statement into the final table and summary
 * results. It takes the first level's query and table to find the measure columns. It keys the
 * result tables and formatting lists by level and builds the statement rows. It then hands
 * everything to a processor chosen by statement type and returns that processor's ProcessResults
 * output.
 */
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Query.Finance.Statement
{
    internal static class StatementProcessor
    {
        public static (DataTable, SummaryResultsCollection) Process(IQueryContext context, IQueryFlags flags, IQueryRequest request, IList<LevelQueryResult> levels, IList<AdditionalQueryResult> additional, IList<Dorlavex.Query.QueryProcessing.Finance.ExpressionCalculationData> expressionData)
        {
            var originalQuery = request.InputQueryXml;

            // levels must be non-empty. Measure columns come from the first level's table only.
            var (query, dataTable) = levels[0];
            var statement = StatementUtilities.GetStatement(request);
            var baseMeasureColumns = GetBaseMeasureColumns(dataTable.Columns.Cast<DataColumn>(), originalQuery.View.PropertyLists, query.QueryXml.Columns);
            // A null Level maps to key 0. ToDictionary throws if two results share a level, such
            // as two with null.
            var levelDataTables = levels.ToDictionary(l => l.Query.Level ?? 0, l => l.Result);
            var levelFormats = levels.ToDictionary(l => l.Query.Level ?? 0, l => l.Query.Formatting);

            var statementRows = new StatementRows(flags, statement, levelDataTables, baseMeasureColumns, originalQuery, expressionData, request.DatabaseMetadata);

            return GetStatementProcessor(originalQuery, levelDataTables, levelFormats, statement, statementRows, baseMeasureColumns, additional.ToList(), flags)
                                    .ProcessResults();
        }

        private static FinanceResultsProcessor GetStatementProcessor(QueryXml originalQuery, IDictionary<int, DataTable> levelDataTables, IDictionary<int, List<string>> levelFormats, StatementWithDetails statement, StatementRows statementRows, List<Column> baseMeasureColumns, List<AdditionalQueryResult> otherQueryResults, IQueryFlags flags)
        {
            // Checks run in this order and the first match wins, so a query matching several types
            // gets the earliest one.
            if (originalQuery.IsCashFlow())
            {
                return new CashFlow(originalQuery, levelDataTables, levelFormats, statement, statementRows, baseMeasureColumns, otherQueryResults, flags);
            }
            if (originalQuery.IsProfitAndLoss())
            {
                return new ProfitAndLoss(originalQuery, levelDataTables, levelFormats, statement, statementRows, baseMeasureColumns, otherQueryResults, flags);
            }
            if (originalQuery.IsBalanceSheet())
            {
                return new BalanceSheet(originalQuery, levelDataTables, levelFormats, statement, statementRows, baseMeasureColumns, otherQueryResults, flags);
            }
            if (originalQuery.IsTrialBalance())
            {
                return new TrialBalance(originalQuery, levelDataTables, levelFormats, statement, statementRows, baseMeasureColumns, otherQueryResults, flags);
            }

            throw new ArgumentException("Unsupported Statement");
        }

        /// <summary>
        /// Every data column is wrapped with the view's property lists and query columns, and only
        /// those flagged as measures are kept.
        /// </summary>
        private static List<Column> GetBaseMeasureColumns(IEnumerable<DataColumn> dataTableColumns, IList<QueryXml.PropertyList> propertyLists, IList<QueryXml.Column> queryColumns)
        {
            return dataTableColumns.Select(col => new Column(col, propertyLists, queryColumns))
                                   .Where(col => col.IsMeasure)
                                   .ToList();
        }
    }
}
