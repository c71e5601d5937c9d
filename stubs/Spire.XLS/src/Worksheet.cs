// Stand-in for Spire.Xls.Worksheet and its PageSetup over a ClosedXML IXLWorksheet. Spire lets a caller set the
// sheet's last row and column; those floors are kept here and moved by row and column inserts and deletes.
using System;
using System.Linq;
using ClosedXML.Excel;

namespace Spire.Xls
{
    public class Worksheet
    {
        private int _lastRow;
        private int _lastColumn;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Workbook = workbook;
            XL = sheet;
            PageSetup = new PageSetup(sheet);
        }

        internal Workbook Workbook { get; }

        internal IXLWorksheet XL { get; }

        public string Name => XL.Name;

        public PageSetup PageSetup { get; }

        public int LastRow => Math.Max(_lastRow, XL.LastRowUsed(XLCellsUsedOptions.All)?.RowNumber() ?? 0);

        public int LastColumn => Math.Max(_lastColumn, XL.LastColumnUsed(XLCellsUsedOptions.All)?.ColumnNumber() ?? 0);

        public CellRange this[int row, int column] => new CellRange(this, XL.Range(row, column, row, column));

        public CellRange this[int firstRow, int firstColumn, int lastRow, int lastColumn] =>
            new CellRange(this, XL.Range(firstRow, firstColumn, lastRow, lastColumn));

        /// <summary>One range per column, from column 1 to the last column, each over rows 1 to the last row.</summary>
        public CellRange[] Columns
        {
            get
            {
                var lastRow = Math.Max(1, LastRow);
                return Enumerable.Range(1, LastColumn).Select(c => this[1, c, lastRow, c]).ToArray();
            }
        }

        /// <summary>One range per row, from row 1 to the last row, each over columns 1 to the last column.</summary>
        public CellRange[] Rows
        {
            get
            {
                var lastColumn = Math.Max(1, LastColumn);
                return Enumerable.Range(1, LastRow).Select(r => this[r, 1, r, lastColumn]).ToArray();
            }
        }

        public void SetLastRow(int row)
        {
            _lastRow = row;
        }

        public void SetLastColumn(int column)
        {
            _lastColumn = column;
        }

        public void InsertRow(int rowIndex, int rowCount)
        {
            var lastRow = LastRow;
            XL.Row(rowIndex).InsertRowsAbove(rowCount);
            _lastRow = rowIndex > lastRow ? rowIndex + rowCount - 1 : lastRow + rowCount;
        }

        public void InsertColumn(int columnIndex)
        {
            var lastColumn = LastColumn;
            XL.Column(columnIndex).InsertColumnsBefore(1);
            _lastColumn = columnIndex > lastColumn ? columnIndex : lastColumn + 1;
        }

        public void DeleteRow(int index)
        {
            XL.Row(index).Delete();
            if (_lastRow >= index)
            {
                _lastRow--;
            }
        }

        public void AutoFitColumn(int column)
        {
            XL.Column(column).AdjustToContents();
        }

        public void AutoFitRow(int row)
        {
            XL.Row(row).AdjustToContents();
        }

        public void GroupByRows(int firstRow, int lastRow, bool isCollapsed)
        {
            if (lastRow < firstRow)
            {
                return;
            }
            XL.Rows(firstRow, lastRow).Group(isCollapsed);
        }

        /// <summary>Row and column name the first cell that scrolls: everything above and left of it is frozen.</summary>
        public void FreezePanes(int rowIndex, int columnIndex)
        {
            XL.SheetView.Freeze(rowIndex - 1, columnIndex - 1);
        }
    }

    public class PageSetup
    {
        private readonly IXLWorksheet _sheet;

        internal PageSetup(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public bool IsSummaryRowBelow
        {
            get => _sheet.Outline.SummaryVLocation == XLOutlineSummaryVLocation.Bottom;
            set => _sheet.Outline.SummaryVLocation = value ? XLOutlineSummaryVLocation.Bottom : XLOutlineSummaryVLocation.Top;
        }
    }
}
