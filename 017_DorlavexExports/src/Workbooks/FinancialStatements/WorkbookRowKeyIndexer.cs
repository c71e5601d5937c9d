/*
 * Assigns a worksheet row number to every row path of a query result before any rows are written.
 * Starting from the given index, it walks each top-level row and its children depth-first. Parents
 * are numbered before or after their children according to the group total position. Top-level
 * rows whose matching statement detail is hidden are skipped. Lookups return 0 for keys that were
 * never numbered.
 */
using Dorlavex.FS.Models;
using Dorlavex.Models.ProcessedQueryResult;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Exports.Workbooks.FinancialStatements
{
    public class WorkBookRowKeyIndexer
    {
        public WorkBookRowKeyIndexer(int startingRowIndex, IList<StatementDetail> statementDetails, IEnumerable<IRow> rows, ExportOptions.GroupTotalPosition groupTotalPosition)
        {
            CurrentRowIndex = startingRowIndex;

            foreach (var row in rows)
            {
                // SingleOrDefault throws if two statement details share a row's key. Rows with no
                // matching detail are still indexed, and only top-level rows are checked for being
                // hidden.
                var statementDetail = statementDetails.SingleOrDefault(sd => sd.Name == row.Key);
                if (statementDetail != null && statementDetail.IsHidden)
                {
                    continue;
                }

                PopulateRowKeys(new[] { row }, groupTotalPosition);
            }
        }

        private int CurrentRowIndex { get; set; }

        private Dictionary<RowKey, int> RowKeyToIndexMap { get; } = new Dictionary<RowKey, int>();

        public int GetRowIndex(RowKey rowKey)
        {
            return RowKeyToIndexMap.TryGetValue(rowKey, out var rowIndex) ? rowIndex : 0;
        }

        public int GetStatementDetailIndex(StatementDetail statementDetail)
        {
            var rowKey = new RowKey(new[] { statementDetail.Name });
            return RowKeyToIndexMap.TryGetValue(rowKey, out var rowIndex) ? rowIndex : 0;
        }

        private void PopulateRowKeys(IList<IRow> rowPath, ExportOptions.GroupTotalPosition groupTotalPosition)
        {
            // Example starting at 5: with Above, parent Income gets 5, then Sales 6 and Costs 7;
            // with Below, Sales gets 5, Costs 6 and Income 7.
            var addParentBeforeChildren = groupTotalPosition == ExportOptions.GroupTotalPosition.Above;
            var currentRow = rowPath.Last();
            if (addParentBeforeChildren)
            {
                PopulateRowKey(rowPath);
            }

            foreach (var childRow in currentRow.ChildRows)
            {
                var childRowPath = rowPath.Concat(new[] { childRow }).ToList();
                PopulateRowKeys(childRowPath, groupTotalPosition);
            }

            if (!addParentBeforeChildren)
            {
                PopulateRowKey(rowPath);
            }
        }

        private void PopulateRowKey(IEnumerable<IRow> rowPath)
        {
            var rowKey = GetRowKey(rowPath);
            // Dictionary.Add throws on a duplicate key, so two rows with the same key path cannot
            // both be indexed.
            RowKeyToIndexMap.Add(rowKey, CurrentRowIndex);
            CurrentRowIndex++;
        }

        public static RowKey GetRowKey(IEnumerable<IRow> path)
        {
            return new RowKey(path.Select(r => r.Key));
        }
    }
}
