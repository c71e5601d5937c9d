/*
 * Writes a hierarchical query result into a Spire.Doc table, one table row per result row, walking
 * child rows depth first so each parent comes just before its descendants. The constructor drops
 * hidden columns, counts the visible columns not merged into another to size each row, and groups
 * the visible columns by row level. For each cell the value comes from the row itself or, failing
 * that, from its nearest ancestor. Formatted text is shown when the row has it, while the raw
 * value drives numeric alignment and colouring. Parent rows are bold on a grey background.
 */
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Exports;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Models.ProcessedQueryResult;
using Shared.Extensions;
using Spire.Doc;
using Spire.Doc.Fields;
using Shared.Threading;

namespace Dorlavex.Models.QueryExporters
{
    public class DocumentTableValueWriter
    {
        /// <summary>
        /// Parent rows get this background, negative numbers get red text, and numbers equal to
        /// zero get the green tint on the whole cell.
        /// </summary>
        public static readonly Color PARENT_COLOR = ColorTranslator.FromHtml("#eee");
        public static readonly Color NEGATIVE_VALUE_COLOR = Color.Red;
        public static readonly Color ZERO_VALUE_COLOR = ColorTranslator.FromHtml("#c0dcc0");

        /// <summary>
        /// Looked up by row.Level for every written row, so each level present in the result must
        /// have an entry or WriteRow throws KeyNotFoundException.
        /// </summary>
        private IDictionary<int, IList<Dorlavex.Models.ProcessedQueryResult.IColumn>> ColumnsByLevel { get; }
        private ExportTimeoutChecker ExportTimeoutChecker { get; }
        private IList<TableResult.Row> Rows { get; }
        /// <summary>
        /// Cell count handed to AddRow; a level's column list must not be longer than this, because
        /// cells are filled by position.
        /// </summary>
        private int TotalColumnCount
        {
            get;
        }

        public DocumentTableValueWriter(TableResult tableResult, ExportTimeoutChecker exportTimeoutChecker = null)
        {
            this.ExportTimeoutChecker = exportTimeoutChecker;
            this.Rows = tableResult.Rows;

            var visibleColumns = tableResult.Columns.Where(column => !column.IsHidden);

            this.TotalColumnCount = GetTotalColumnCount(visibleColumns);
            this.ColumnsByLevel = GetColumnsByLevel.Get(visibleColumns);
        }

        public void WriteResultsTo(Table tableToWriteTo)
        {
            // With no level entries no row could find its columns, so the table is left unchanged.
            if (this.ColumnsByLevel.Count == 0)
            {
                return;
            }

            WriteRows(tableToWriteTo, this.Rows);
        }

        /// <summary>
        /// parentRows runs from the root down to the direct parent of the rows in this call.
        /// </summary>
        private void WriteRows(Table tableToWriteTo, IList<TableResult.Row> rows, List<TableResult.Row> parentRows = null)
        {
            if (parentRows == null)
            {
                parentRows = new List<TableResult.Row>();
            }

            foreach (TableResult.Row row in rows)
            {
                WriteRow(tableToWriteTo, row, parentRows);
                if (row.Rows.Count > 0)
                {
                    // Each child level gets its own copy, so siblings never see each other in
                    // their chains; for root A with child B and grandchild C, B is written with
                    // [A] and C with [A, B].
                    var newParentsList = new List<TableResult.Row>(parentRows);
                    newParentsList.Add(row);
                    WriteRows(tableToWriteTo, row.Rows, newParentsList);
                }
            }
        }

        private void WriteRow(Table tableToWriteTo, TableResult.Row row, List<TableResult.Row> parentRows)
        {
            new ExportRowChecker(this.ExportTimeoutChecker)
                .ShouldCheckForTimeout(row);

            // Row cells are created up front and filled by index below.
            var tableRow = tableToWriteTo.AddRow(this.TotalColumnCount);

            var columns = this.ColumnsByLevel[row.Level];
            for (int columnsPosition = 0; columnsPosition < columns.Count; columnsPosition++)
            {
                var column = columns[columnsPosition];
                string columnId = column.ID;
                string rawValue = RowIncludesColumn(row, columnId) ? row.Values[columnId] : null;

                // Searches ancestors from the nearest outward; with chain [A, B], a row lacking
                // the column takes B's value, or A's if B also lacks it or holds null.
                foreach (var parent in parentRows.AsEnumerable().Reverse())
                {
                    if (rawValue != null)
                    {
                        break;
                    }

                    rawValue = parent.Values.ContainsKey(column.ID) ? parent.Values[column.ID] : null;
                }

                // Only the row's own formatted value is used, so an inherited cell shows the
                // ancestor's raw value.
                var value = IsFormattedColumn(row, columnId) ? row.FormattedValues[columnId] : rawValue;

                var cell = tableRow.Cells[columnsPosition];
                SetCellProperties(cell, row.HasChildRows);
                // The column is numeric only when DataType is exactly "Number".
                SetCellValue(cell, value, rawValue, "Number".Equals(column.DataType), row.HasChildRows);
            }
        }

        private static bool RowIncludesColumn(TableResult.Row row, string columnID) =>
            row.Values.ContainsKey(columnID);

        private static bool IsFormattedColumn(TableResult.Row row, string columnID) =>
            row.FormattedValues.ContainsKey(columnID);

        private static void SetCellProperties(TableCell cell, bool isParentRow)
        {
            cell.CellFormat.Borders.LineWidth = 1f;
            cell.CellFormat.BackColor = isParentRow ? PARENT_COLOR : Color.White;
        }

        /// <summary>
        /// Columns merged into another column share its cell, so only unmerged ones count; three
        /// visible columns with one merged give two cells.
        /// </summary>
        private int GetTotalColumnCount(IEnumerable<TableResult.Column> columns)
        {
            return columns
                .Where(c => c.MergedWith == null)
                .Count();
        }

        private void SetCellValue(TableCell cell, string value, string rawValue, bool isNumeric, bool isParentRow)
        {
            var paragraph = cell.AddParagraph();
            paragraph.Format.LeftIndent = 5;
            paragraph.Format.RightIndent = 5;

            // A null value becomes an empty text run, so the cell still gets its paragraph and
            // formatting.
            TextRange text = paragraph.AppendText(value ?? "");
            text.CharacterFormat.Bold = isParentRow;

            // Inherited raw values count here too, so a child cell filled from its parent is
            // coloured by the parent's number.
            if (isNumeric && rawValue != null)
            {
                paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Right;

                // The round trip through the "n" format rounds to two decimals in the current
                // culture, so 0.004 becomes "0.00" and then 0, and the cell is tinted as zero; a
                // raw value that is not a number makes double.Parse throw FormatException.
                double numericValue = double.Parse(rawValue).ToString("n").ToDouble();
                if (numericValue < 0)
                {
                    text.CharacterFormat.TextColor = NEGATIVE_VALUE_COLOR;
                }
                else if (numericValue == 0)
                {
                    cell.CellFormat.BackColor = ZERO_VALUE_COLOR;
                }
            }
        }
    }
}
