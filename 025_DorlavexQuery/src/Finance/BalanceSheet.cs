/*
 * Balance-sheet step of the finance result pipeline. It adjusts signs through the shared base,
 * adds the statement's calculated rows, then adds either custom columns or variance and percentage
 * columns to the result tables. The base class then groups, sorts and splits the level tables.
 */
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.Statement;
using Dorlavex.Query.Finance.Statement.SignAdjustment;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Query.Finance
{
    internal class BalanceSheet : FinanceResultsProcessor
    {
        public BalanceSheet(QueryXml originalQuery, IDictionary<int, DataTable> levelDataTables,
            IDictionary<int, List<string>> levelFormats, StatementWithDetails statement, StatementRows statementRows,
            List<Column> baseMeasureColumns, List<QueryProcessing.AdditionalQueryResult> otherQueryResults, IQueryFlags flags) :
            base(originalQuery, levelDataTables, levelFormats, statement, statementRows, baseMeasureColumns, otherQueryResults, flags)
        {
        }

        protected override void ModeSpecificProcess()
        {
            AdjustSigns();
            // Passes true with no extra row definitions, unlike CashFlow, which supplies its own
            // end-of-period calculation here.
            StatementRows.AddCalculatedRows(true, null);

            // A custom finance query takes only the custom columns, and IncludeVariance is not
            // checked for it.
            if (OriginalQuery.IsFinanceCustom())
            {
                ResultTables.AddCustomColumns();
            }
            else if (OriginalQuery.View.IncludeVariance)
            {
                ResultTables.AddVarianceAndPercentageColumns();
            }
        }
    }
}
