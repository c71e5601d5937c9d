/*
 * Cash-flow step of the finance pipeline. It first picks the opening-balance table out of the
 * extra query results, then follows one of two paths chosen by the licence flag. The licensed path
 * uses the custom-statement sign adjustment. The legacy path adds net profit to level 2, applies
 * the legacy sign adjustment and folds level 2 into the operating table at level 1. Both paths add
 * a "Cash at start of period" group row to every statement table and a "Cash at end of period"
 * calculation. Variance columns follow when the view asks for them.
 */
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.Finance.QueryGeneration;
using Dorlavex.Query.Finance.Statement;
using Dorlavex.Query.Finance.Statement.SignAdjustment;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Query.Finance
{
    internal class CashFlow : FinanceResultsProcessor
    {
        public CashFlow(QueryXml originalQuery, IDictionary<int, DataTable> levelDataTables,
            IDictionary<int, List<string>> levelFormats, StatementWithDetails statement, StatementRows statementRows,
            List<Column> baseMeasureColumns, List<AdditionalQueryResult> otherQueryResults, IQueryFlags flags) :
            base(originalQuery, levelDataTables, levelFormats, statement, statementRows, baseMeasureColumns, otherQueryResults, flags)
        {
        }

        protected override void ModeSpecificProcess()
        {
            // An extra result is matched when its query's Mode equals the generator's type name;
            // with no match the table is null and is passed on as null.
            var openingBalanceDataTable = OtherQueryResults.FirstOrDefault(x => x.Query.Mode == nameof(CashFlowOpeningBalanceQueryGenerator))?.Result;

            if (Flags.IsFsLicense)
            {
                AdjustSigns();
                // The licensed path asks for dependencies; the legacy path below relies on the
                // default false.
                AddCashFlowCalculatedRows(openingBalanceDataTable, true);
            }
            else
            {
                SetupLegacyCashFlow(openingBalanceDataTable);
            }

            if (OriginalQuery.View.IncludeVariance)
            {
                ResultTables.AddVarianceAndPercentageColumns();
            }
        }

        private void AddCashFlowCalculatedRows(DataTable openingBalanceDataTable, bool includeDependencies = false)
        {
            AddCashAtStartOfPeriodRow(openingBalanceDataTable);
            // The expression is handed to StatementRows as written; this class does not resolve
            // the row references inside it.
            var cashAtEndOfPeriod = new StatementDetail
            {
                Name = "Cash at end of period",
                Expression = "[d]+[e]",
                Type = "Calculation"
            };

            StatementRows.AddCalculatedRows(includeDependencies, new[] { cashAtEndOfPeriod });
        }

        private void AddCashAtStartOfPeriodRow(DataTable openingBalance)
        {
            var nonMeasureColumns = QueryXmlUtils.GetDimensions(OriginalQuery).ToArray();

            // One tuple pairs the opening balances with the query's dimension names and is reused
            // for every statement table.
            var openingBalances = (openingBalance, nonMeasureColumns);
            foreach (var dataTable in StatementRows.GetStatementDataTables())
            {
                // Each statement table gets its own opening row under the statement's top-level
                // dimension, covering every base measure column.
                StatementRows.AddGroupRow(dataTable, openingBalances, (Statement.TopLevelDimension, "Cash at start of period", BaseMeasureColumns.Select(c => c.ColumnName).ToArray()));
            }
        }

        private void SetupLegacyCashFlow(DataTable openingBalanceDataTable)
        {
            // Null when no legacy profit-and-loss result was returned.
            var netProfit = OtherQueryResults.FirstOrDefault(x => x.Query.Mode == nameof(CashFlowLegacyPAndLQueryGenerator))
                ?.Result;

            // These steps must stay in this order: net profit goes into level 2, signs are
            // adjusted, and only then is level 2 added into this level 1 table.
            var operatingTable = LevelDataTables[1];

            FinanceUtilities.AddNetProfit(LevelDataTables[2], netProfit);

            new AdjustSignsForLegacyCashFlowStatement().Handle(new AdjustSignsForLegacyStatementCommand()
                {LevelDataTables = LevelDataTables, OriginalQuery = OriginalQuery});

            FinanceUtilities.AddNetProfitToOperatingBucket(operatingTable, LevelDataTables[2]);

            AddCashFlowCalculatedRows(openingBalanceDataTable);
        }
    }
}
