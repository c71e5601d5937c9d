/*
 * Exports a trial balance through the shared finance exporter with no statement details. It
 * overrides row addition so that each result row is added on its own at level zero.
 */
using Dorlavex.FS.Models;
using Dorlavex.Models.ProcessedQueryResult;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Exports.Workbooks.FinancialStatements
{
    public class WorkbookExporter_TrialBalance : WorkBookExporter_FinanceShared
    {
        public WorkbookExporter_TrialBalance(WorkbookExportRequest exportRequest, StatementExportOptions statementExportOptions) : base(exportRequest, statementExportOptions, Enumerable.Empty<StatementDetail>())
        {
        }

        protected override void AddGridRows()
        {
            foreach (var row in TableResult.Rows)
            {
                new ExportRowChecker(CancellationToken).ShouldCheckForTimeout(row);
                // Resetting Level flattens each row to the top level before it is added, whatever
                // depth the query gave it.
                row.Level = 0;
                AddRow(new List<IRow>() { row }, CollapseOptionsForTopLevelRow(row));
            }
        }
    }
}
