/*
 * Finishes a trial-balance result, one statement data table at a time. Each table first gets a
 * Total group row built from its first level and the base measure column names. The rows of the
 * matching current-year-earnings result are then copied into it, if there is one.
 */
using Dorlavex.FS.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.Finance.Statement;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Query.Finance;

internal class TrialBalance : FinanceResultsProcessor
{
    public TrialBalance(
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
        AddTrialBalanceRows();
    }

    private void AddTrialBalanceRows()
    {
        foreach (var levelDataTable in StatementRows.GetStatementDataTables())
        {
            StatementRows.AddGroupRow(
                levelDataTable,
                levelDataTable,
                (
                    levelDataTable.Levels.First(),
                    Language.Total,
                    BaseMeasureColumns.Select(c => c.ColumnName).ToArray()
                )
            );

            // The earnings result is matched by depth: a table with two levels takes the
            // TRIAL_BALANCE_CURRENT_YEAR_EARNINGS result whose Level is 2. More than one match
            // makes SingleOrDefault throw.
            var importFromTable = OtherQueryResults.SingleOrDefault(x =>
                x.Query.Mode == "TRIAL_BALANCE_CURRENT_YEAR_EARNINGS"
                && x.Query.Level == levelDataTable.Levels.Length);
            if (importFromTable == null)
            {
                continue;
            }

            foreach (var rows in importFromTable.Result.AsEnumerable())
            {
                // ImportRow adds a copy of each row to this table and leaves the source result
                // unchanged.
                levelDataTable.Table.ImportRow(rows);
            }
        }
    }
}
