/*
 * Exports a profit and loss statement, adding two kinds of computed percentage columns on top of
 * the shared finance export. ProcessCell sends contribution columns and revenue columns to
 * error-checked division formulas; every other column falls back to the base handling. Row numbers
 * for the formulas come from the shared row key indexer.
 */
using Dorlavex.FS.Models;
using Dorlavex.Models.ProcessedQueryResult;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;
using System.Linq;

namespace Dorlavex.Exports.Workbooks.FinancialStatements
{
    public class WorkbookExporter_PAndL : WorkBookExporter_FinanceShared
    {
        public WorkbookExporter_PAndL(WorkbookExportRequest exportRequest, StatementExportOptions statementExportOptions, System.Collections.Generic.IEnumerable<StatementDetail> statementDetails) : base(exportRequest, statementExportOptions, statementDetails)
        {
            // Replaces Metadata with P&L metadata; the cast property below returns null if any
            // other type is assigned.
            Metadata = new PAndLMetadata(VisibleColumnsExcludingMerged, QueryXml);
        }

        private PAndLMetadata MetadataAsPAndLMetadata => Metadata as PAndLMetadata;

        protected override void ProcessCell(IRow row, int rowIndex, RowKey rowKey, IColumn column, int columnIndex, string format)
        {
            if (MetadataAsPAndLMetadata.IsContributionColumn(columnIndex))
            {
                ProcessContributionColumn(rowKey, rowIndex, columnIndex);
                return;
            }

            if (MetadataAsPAndLMetadata.IsRevenueColumn(columnIndex))
            {
                ProcessRevenueCell(rowIndex, columnIndex);
                return;
            }

            base.ProcessCell(row, rowIndex, rowKey, column, columnIndex, format);
        }

        private void ProcessContributionColumn(RowKey rowKey, int rowIndex, int columnIndex)
        {
            var dividedColumn = GetColumnInitialFromNumber.ForColumnNumber(MetadataAsPAndLMetadata.GetContributionColumn(columnIndex).BasedOnColumnIndex);
            var parentIndex = GetParentRowIndex(rowKey);

            // Divides this row by its parent row in the source column; for example, source column
            // C, current row 12 and parent row 8 give C12/C8.
            var formula = $"{dividedColumn}{CurrentRowIndex}/{dividedColumn}{parentIndex}";
            CurrentSheet[rowIndex, columnIndex].Formula = "=" + Formulas.WrapFormulaInErrorCheck.ForFormula(formula);
            ApplyStandardColumnFormatting(columnIndex, rowIndex, "#,##0.00%");
        }

        private void ProcessRevenueCell(int rowIndex, int columnIndex)
        {
            // Single throws if the statement details contain no revenue entry or more than one.
            var revenueDetail = StatementDetails.Single(sd => sd.IsRevenue);
            var revenueIndex = RowKeyIndexer.GetStatementDetailIndex(revenueDetail);

            var dividedColumn = GetColumnInitialFromNumber.ForColumnNumber(MetadataAsPAndLMetadata.GetRevenueColumn(columnIndex).BasedOnColumnIndex);
            var formula = $"{dividedColumn}{rowIndex}/{dividedColumn}{revenueIndex}";
            CurrentSheet[rowIndex, columnIndex].Formula = "=" + Formulas.WrapFormulaInErrorCheck.ForFormula(formula);

            ApplyStandardColumnFormatting(columnIndex, rowIndex, "#,##0.00%");
        }

        private int GetParentRowIndex(RowKey rowKey)
        {
            // Dropping the last segment gives the parent, so [Income, Sales] becomes [Income]. A
            // one-segment key is its own parent, so its contribution divides by itself.
            var parentKey = new RowKey(rowKey.Count != 1 ? rowKey.Take(rowKey.Count - 1) : rowKey);
            return RowKeyIndexer.GetRowIndex(parentKey);
        }
    }


}
