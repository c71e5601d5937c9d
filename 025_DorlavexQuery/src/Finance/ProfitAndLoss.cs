/*
 * Finishes a profit-and-loss result after the shared processing in FinanceResultsProcessor by
 * adjusting signs, adding calculated rows, then adding optional columns. A custom finance query
 * gets its custom columns and no variance columns. Both paths then add percentage-of-revenue and
 * percentage-contribution columns, in that order, when the view turns them on.
 */
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.Finance.Statement;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Query.Finance;

internal class ProfitAndLoss : FinanceResultsProcessor
{
    public ProfitAndLoss(
        QueryXml originalQuery,
        IDictionary<int, DataTable> levelDataTables,
        IDictionary<int, List<string>> levelFormats,
        StatementWithDetails statement,
        StatementRows statementRows,
        List<Column> baseMeasureColumns,
        List<AdditionalQueryResult> otherQueryResults,
        IQueryFlags flags
    ) : base(
        originalQuery,
        levelDataTables,
        levelFormats,
        statement,
        statementRows,
        baseMeasureColumns,
        otherQueryResults,
        flags
    ) { }

    protected override void ModeSpecificProcess()
    {
        // Signs are adjusted first, before calculated rows are added, and both steps finish before
        // any column is added to the result tables.
        AdjustSigns();
        StatementRows.AddCalculatedRows();

        if (OriginalQuery.IsFinanceCustom())
        {
            ProcessCustomColumns();
            ProcessPercentageRevenueIfTurnedOn();
            ProcessPercentageContributionIfTurnedOn();
        }
        else
        {
            ProcessVarianceAndPercentageIfTurnedOn();
            ProcessPercentageRevenueIfTurnedOn();
            ProcessPercentageContributionIfTurnedOn();
        }
    }

    private void ProcessCustomColumns()
    {
        ResultTables.AddCustomColumns();
    }

    /// <summary>
    /// Each optional step reads its switch from the original query's View, not from the flags
    /// passed to the constructor, and returns early when the switch is off.
    /// </summary>
    private void ProcessVarianceAndPercentageIfTurnedOn()
    {
        if (!OriginalQuery.View.IncludeVariance)
        {
            return;
        }

        ResultTables.AddVarianceAndPercentageColumns();
    }

    private void ProcessPercentageRevenueIfTurnedOn()
    {
        if (!OriginalQuery.View.IncludePercentageRevenue)
        {
            return;
        }

        ResultTables.AddPercentageRevenueColumns();
    }

    private void ProcessPercentageContributionIfTurnedOn()
    {
        if (!OriginalQuery.View.IncludePercentageContribution)
        {
            return;
        }

        ResultTables.AddPercentageContributionColumns();
    }
}
