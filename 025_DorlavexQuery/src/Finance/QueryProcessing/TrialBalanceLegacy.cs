/*
 * Builds the legacy trial balance output for a query run and hands it to the runner. In the FS app
 * path, ProcessTrialBalance runs the queries and picks out the balance sheet and profit and loss
 * additional results by their Mode. The balance sheet result passes through multi-currency
 * handling first. Process then merges the balance sheet rows, grouped profit and loss rows and
 * retained earnings into one table, and builds a separate one-row totals table. Otherwise, the
 * first query's leading row is relabelled "TOTAL" and moved into its own summary table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.Finance.QueryProcessing
{
    internal static class TrialBalanceLegacy
    {
        public static void ProcessTrialBalance(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner, QueryRunner runner)
        {
            if (runner.QueryFlags.IsFSApp)
            {
                // Each table is parsed in place before any rows are read, so the additional
                // results built next see parsed data.
                var queryResults = Processor.GetQueryResults(sqlRunner, runner.Queries);

                foreach (var (_, queryResult) in queryResults)
                {
                    Processor.ParseQueryEngineDataTable(queryResult);
                }

                // Keeps only results whose query is an AdditionalQuery, pairing each with its
                // table; other results are dropped rather than failing.
                var additionalQueryResults = queryResults.SelectMany(t => t.Query is AdditionalQuery additionalQuery ? new[] { new AdditionalQueryResult(additionalQuery, t.Result) } : Enumerable.Empty<AdditionalQueryResult>()).ToList();
                
                // Single requires exactly one additional query with this Mode, and that
                // MultiCurrency returns exactly one result for it; otherwise it throws.
                var balanceSheetResult = MultiCurrency.Process(request, sqlRunner, new[] {additionalQueryResults.Single(t => t.Query.Mode == "TrialBalanceLegacyBSQueryGenerator")}).Single();
                var profitAndLossResult = additionalQueryResults.Single(t => t.Query.Mode == "TrialBalanceLegacyPAndLQueryGenerator");

                // The second table returned is the totals table built by Process, and it is passed
                // as the summary argument.
                var (balanceSheetDataTable, originalBalanceSheetDataTable) = Process(request, balanceSheetResult, profitAndLossResult, sqlRunner);

                // The first query in the run is used as the reported query, whatever its Mode.
                Processor.UpdateRunner(runner, queryResults[0].Query, balanceSheetDataTable, runner.SummaryList, originalBalanceSheetDataTable);
            }
            else
            {
                var queryResults = Processor.GetQueryResults(sqlRunner, runner.Queries);

                var dataTable = GetLegacyTrialBalanceDataTable(queryResults);
                var summaryTable = dataTable.Clone();

                // Guarding on row count keeps an empty result from throwing; the summary table
                // then stays empty with the same schema.
                if (dataTable.Rows.Count > 0)
                {
                    // ImportRow copies the row into the clone before RemoveAt, so the totals row
                    // ends up only in the summary table.
                    summaryTable.ImportRow(dataTable.Rows[0]);
                    dataTable.Rows.RemoveAt(0);
                }
                
                Processor.UpdateRunner(runner, queryResults[0].Query, dataTable, runner.SummaryList, summaryTable);
            }
        }

        private static DataTable GetLegacyTrialBalanceDataTable(IList<QueryAndResult> queryResults)
        {
            var dataTable = queryResults[0].Result;
            if (dataTable.Rows.Count > 0)
            {
                // Only the first column of the first row is overwritten; the row is treated as the
                // grand total row.
                dataTable.Rows[0][0] = "TOTAL";
            }
            return dataTable;
        }

        public static (DataTable, DataTable) Process(IQueryRequest request, AdditionalQueryResult balanceSheetResult, AdditionalQueryResult profitAndLossResult, IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner)
        {
            // Gathers retained earnings info, the profit and loss account codes and whether any
            // financial year bands exist, then hands them to the overload below.
            var currentYearRetainedEarnings = RetainedEarningsUtilities.GetRetainedEarningsInfo(sqlRunner, request);

            var profitAndLossAccountCodes = request.FinancialStatementService.AccountService.GetProfitAndLossAccountCodes(request.DatabaseMetadata).ToArray();
            var financialYearBands = request.FinancialStatementService.FinancialYearBandService.GetFinancialYearBandsByDatabaseID.Handle(new()
            {
                DatabaseID = request.DatabaseID
            });

            return Process(profitAndLossAccountCodes, financialYearBands.Any(), balanceSheetResult, profitAndLossResult, request, currentYearRetainedEarnings);
        }
        
        public static (DataTable, DataTable) Process(IList<string> profitAndLossAccountCodes, bool hasFinancialYearBands, AdditionalQueryResult balanceSheetResult, AdditionalQueryResult profitAndLossResult, IQueryRequest request, RetainedEarningsInfo retainedEarningsInfo)
        {
            // Current year earnings are requested only when the database has financial year bands
            // and the view asks to include them.
            var (retainedEarningsQuery, dataTable) = RetainedEarningsUtilities.ProcessRetainedEarningsQuery(request.InputQueryXml, retainedEarningsInfo, profitAndLossResult.Query, profitAndLossResult.Result, hasFinancialYearBands && request.InputQueryXml.View.FinancialStatement.IncludeCurrentYearEarnings);
                
            var levelColumnNames = Utilities.GetLevelColumnNames(retainedEarningsQuery.Level.GetValueOrDefault());

            var valueColumnNames = balanceSheetResult.Query.QueryXml.Columns.Select(c => c.Header).ToArray();

            // A row counts as balance sheet only if its Code is not a profit and loss code. For
            // example, codes 1000, 2000 and 4000 with 4000 in the list leave rows 1000 and 2000.
            var balanceSheetRows = balanceSheetResult.Result.AsEnumerable().Where(r => !profitAndLossAccountCodes.Contains(r["Code"].ToString())).ToArray();

            // Totals sum balance sheet rows only, per value column, before any profit and loss
            // rows are added. With the rows above at 100 and -40, the total is 60.
            var balanceSheetTrialBalance = valueColumnNames.Select(n => new Utilities.ColumnValueMeasure(n, balanceSheetRows.Sum(r => (double)(r[n])))).ToArray();

            var dtLegacyProfitLoss = GetProfitLossDataTable(request, profitAndLossAccountCodes, profitAndLossResult.Query, profitAndLossResult.Result);
            var dtLegacyBalanceSheet = balanceSheetResult.Result.Clone();

            // Balance sheet rows come first, then the grouped profit and loss rows, all imported
            // into a copy of the balance sheet schema.
            foreach (var row in balanceSheetRows.Concat(dtLegacyProfitLoss.AsEnumerable()))
            {
                dtLegacyBalanceSheet.ImportRow(row);
            }

            Utilities.MergeDataTables(dtLegacyBalanceSheet, levelColumnNames, valueColumnNames, dataTable);

            var dtTrialBalance = balanceSheetResult.Result.Clone();

            // The table is freshly cloned and has no rows, so this adds one new row with a null
            // code holding the totals.
            CreateUpdateDataRow(dtTrialBalance, null, balanceSheetTrialBalance);

            return (dtLegacyBalanceSheet, dtTrialBalance);
        }
        
        private static DataTable GetProfitLossDataTable(IQueryRequest request, IList<string> profitAndLossAccountCodes, DatabaseQuery query, DataTable currentYearEarningsDataTable)
        {
            var levelWithColumnNames = Utilities.GetLevelWithColumnNames(query.QueryXml);

            var (levelColumnNames, propertyColumnNames, valueColumnNames) = Utilities.GetDataTableInfo(query.QueryXml, currentYearEarningsDataTable);

            // Single throws unless exactly one level is named Account; that level's column is the
            // grouping key.
            var accountLevelWithColumnName = levelWithColumnNames.Single(c => c.Level == "Account");

            var (rowKeySelector, _) = Utilities.MakeRowKeySelectorAndDecoder(new[] { accountLevelWithColumnName });

            // Rows are kept only for profit and loss accounts and grouped by account. Two rows for
            // account 4000 valued 10 and 5 become one row valued 15. Level and property values
            // come from the group's first row.
            var rowData = currentYearEarningsDataTable.AsEnumerable().Where(r => profitAndLossAccountCodes.Contains(r[accountLevelWithColumnName.ColumnName].ToString())).GroupBy(rowKeySelector, (_, rows) =>
            {
                var rowArray = rows.ToArray();
                var firstRow = rowArray.First();

                var valueColumnPermutation = valueColumnNames.Select(n => new Utilities.ColumnValueMeasure(n, rowArray.Sum(row => row.Field<double>(n)))).ToArray();
                var columnValuePropertyPermutation = propertyColumnNames.Select(c => new Utilities.ColumnValueProperty(c, firstRow[c])).ToArray();

                return new Utilities.RowData(levelColumnNames.Select(c => new Utilities.ColumnValueLevel(c, firstRow.Field<string>(c))), columnValuePropertyPermutation, valueColumnPermutation);
            })
            .ToArray();

            // The count of prepended levels shapes the grouped table structure so its columns line
            // up with the request's levels.
            var prependedColumnLevelCount = request.InputQueryXml.GetPrependedLevels(query.QueryXml).Count();

            var dataTable = Utilities.GetGroupedDataTableStructure(query.QueryXml, currentYearEarningsDataTable, prependedColumnLevelCount);

            foreach (var rd in rowData)
            {
                Utilities.AddDataRow(dataTable, rd);
            }

            return dataTable;
        }

        private static void CreateUpdateDataRow(DataTable dataTable, string code, IEnumerable<Utilities.ColumnValueMeasure> valueColumnNameValues)
        {
            // SingleOrDefault throws if more than one row already has this code.
            var existingRow = dataTable.AsEnumerable().SingleOrDefault(r => r["Code"].ToString() == code);

            if (existingRow == null)
            {
                existingRow = dataTable.NewRow();
                dataTable.Rows.Add(existingRow);

                existingRow["Code"] = code;

                foreach (var (columnName, value) in valueColumnNameValues)
                {
                    var columnNameCopy = columnName;
                    var valueCopy = value;
                    existingRow[columnNameCopy] = valueCopy;
                }
            }
            else
            {
                foreach (var (columnName, value) in valueColumnNameValues)
                {
                    var columnNameCopy = columnName;
                    var valueCopy = value;
                    // An existing null value counts as zero, so the new value is added to 0 rather
                    // than making the sum null.
                    existingRow[columnNameCopy] = existingRow.Field<double?>(columnNameCopy).GetValueOrDefault() + valueCopy;
                }
            }
        }
    }
}
