// Stand-in for Syncfusion XlsIO's worksheet (Syncfusion.XlsIO.IWorksheet) over a ClosedXML IXLWorksheet, with its
// calculation switch (CalcEngine) and the data-table import the rebates export uses. Indexes are 1-based as in XlsIO.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IWorksheet
    {
        string Name { get; set; }

        IRange this[int row, int column] { get; }

        IRange this[int firstRow, int firstColumn, int lastRow, int lastColumn] { get; }

        IRange Range { get; }

        IRange UsedRange { get; }

        IRange[] Columns { get; }

        IRange[] Rows { get; }

        IPageSetup PageSetup { get; }

        CalcEngine CalcEngine { get; }

        void InsertRow(int rowIndex, int rowCount);

        void InsertColumn(int columnIndex);

        void EnableSheetCalculations();

        void DisableSheetCalculations();

        void Calculate();

        int ImportDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn);
    }

    public class CalcEngine
    {
        /// <summary>
        /// Nothing in this stub reads this flag, and Calculate never checks it; in XlsIO, setting
        /// it makes a circular reference raise an exception during calculation.
        /// </summary>
        public bool ThrowCircularException { get; set; }
    }

    internal class WorksheetImpl : IWorksheet
    {
        private readonly List<ConditionalFormatImpl> _conditionalFormats = new List<ConditionalFormatImpl>();

        internal WorksheetImpl(WorkbookImpl workbook, IXLWorksheet sheet)
        {
            Workbook = workbook;
            XL = sheet;
            PageSetup = new PageSetupImpl(sheet);
        }

        internal WorkbookImpl Workbook { get; }

        internal IXLWorksheet XL { get; }

        public string Name
        {
            get => XL.Name;
            set => XL.Name = value;
        }

        public IRange this[int row, int column] => new RangeImpl(this, XL.Range(row, column, row, column));

        public IRange this[int firstRow, int firstColumn, int lastRow, int lastColumn] => new RangeImpl(this, XL.Range(firstRow, firstColumn, lastRow, lastColumn));

        // XlsIO's sheet.Range[r1, c1, r2, c2] is the same lookup as the sheet's own indexer.
        public IRange Range => new RangeImpl(this, XL.Range(1, 1, 1, 1));

        public IRange UsedRange
        {
            get
            {
                var used = XL.RangeUsed(XLCellsUsedOptions.All);
                return used == null ? new RangeImpl(this, null) : new RangeImpl(this, used);
            }
        }

        /// <summary>Columns 1 to the last used column, each spanning rows 1 to the last used row.</summary>
        public IRange[] Columns
        {
            get
            {
                var used = XL.RangeUsed(XLCellsUsedOptions.All);
                if (used == null)
                {
                    return new IRange[0];
                }
                var lastRow = used.RangeAddress.LastAddress.RowNumber;
                return Enumerable.Range(1, used.RangeAddress.LastAddress.ColumnNumber)
                    .Select(c => this[1, c, lastRow, c]).ToArray();
            }
        }

        /// <summary>Rows 1 to the last used row, each spanning columns 1 to the last used column.</summary>
        public IRange[] Rows
        {
            get
            {
                var used = XL.RangeUsed(XLCellsUsedOptions.All);
                if (used == null)
                {
                    return new IRange[0];
                }
                var lastColumn = used.RangeAddress.LastAddress.ColumnNumber;
                return Enumerable.Range(1, used.RangeAddress.LastAddress.RowNumber)
                    .Select(r => this[r, 1, r, lastColumn]).ToArray();
            }
        }

        public IPageSetup PageSetup { get; }

        public CalcEngine CalcEngine { get; private set; }

        public void InsertRow(int rowIndex, int rowCount)
        {
            XL.Row(rowIndex).InsertRowsAbove(rowCount);
        }

        public void InsertColumn(int columnIndex)
        {
            XL.Column(columnIndex).InsertColumnsBefore(1);
        }

        public void EnableSheetCalculations()
        {
            CalcEngine = new CalcEngine();
        }

        public void DisableSheetCalculations()
        {
            CalcEngine = null;
        }

        public void Calculate()
        {
            if (CalcEngine == null)
            {
                throw new InvalidOperationException("Sheet calculations are not enabled.");
            }
            XL.RecalculateAllFormulas();
        }

        public int ImportDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn)
        {
            var row = firstRow;
            if (isFieldNameShown)
            {
                for (var c = 0; c < dataTable.Columns.Count; c++)
                {
                    XL.Cell(row, firstColumn + c).Value = dataTable.Columns[c].ColumnName;
                }
                row++;
            }
            foreach (DataRow dataRow in dataTable.Rows)
            {
                for (var c = 0; c < dataTable.Columns.Count; c++)
                {
                    RangeImpl.SetTyped(XL.Cell(row, firstColumn + c), dataRow[c], false);
                }
                row++;
            }
            return dataTable.Rows.Count;
        }

        internal void AddConditionalFormat(ConditionalFormatImpl format)
        {
            _conditionalFormats.Add(format);
        }

        internal void ApplyConditionalFormats()
        {
            foreach (var format in _conditionalFormats)
            {
                format.Apply();
            }
            _conditionalFormats.Clear();
        }
    }
}
