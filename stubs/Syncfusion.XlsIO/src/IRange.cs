// Stand-in for Syncfusion XlsIO's cell range (Syncfusion.XlsIO.IRange) over a ClosedXML IXLRange: values, formulas,
// number formats, styling, merging, grouping, freezing and autofit. Indexes are 1-based sheet positions as in XlsIO.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IRange
    {
        IRange this[int row, int column] { get; }

        IRange this[int firstRow, int firstColumn, int lastRow, int lastColumn] { get; }

        string Value { get; set; }

        object Value2 { get; set; }

        string Text { get; set; }

        string DisplayText { get; }

        DateTime DateTime { get; set; }

        string Formula { get; set; }

        string NumberFormat { get; set; }

        IStyle CellStyle { get; }

        ExcelVAlign VerticalAlignment { get; set; }

        ExcelHAlign HorizontalAlignment { get; set; }

        int IndentLevel { get; set; }

        double RowHeight { get; set; }

        double ColumnWidth { get; set; }

        IBorders Borders { get; }

        IConditionalFormats ConditionalFormats { get; }

        bool IsMerged { get; }

        IRange MergeArea { get; }

        int Row { get; }

        int Column { get; }

        int LastRow { get; }

        int LastColumn { get; }

        IRange[] Rows { get; }

        IRange[] Columns { get; }

        IRange[] Cells { get; }

        void BorderAround(ExcelLineStyle lineStyle);

        IRange Group(ExcelGroupBy groupBy, bool collapse);

        void Merge();

        void FreezePanes();

        void AutofitColumns();

        void AutofitRows();
    }

    internal class RangeImpl : IRange
    {
        /// <param name="range">null for the used range of an empty sheet.</param>
        internal RangeImpl(WorksheetImpl sheet, IXLRange range)
        {
            Sheet = sheet;
            XL = range;
        }

        internal WorksheetImpl Sheet { get; }

        internal IXLRange XL { get; }

        private IXLCell FirstCell => XL.FirstCell();

        public IRange this[int row, int column] => Sheet[row, column];

        public IRange this[int firstRow, int firstColumn, int lastRow, int lastColumn] => Sheet[firstRow, firstColumn, lastRow, lastColumn];

        /// <summary>As XlsIO's: reads the first cell's value as text; a number written as text is stored as a number.</summary>
        public string Value
        {
            get => FirstCell.Value.ToString(CultureInfo.CurrentCulture);
            set
            {
                foreach (var cell in XL.Cells())
                {
                    // Only number text is converted here; XlsIO's Value also stores date text as a
                    // date and text starting with = as a formula.
                    SetTyped(cell, value, true);
                }
            }
        }

        public object Value2
        {
            get
            {
                var value = FirstCell.Value;
                if (value.IsBlank) return null;
                if (value.IsNumber) return value.GetNumber();
                if (value.IsBoolean) return value.GetBoolean();
                if (value.IsDateTime) return value.GetDateTime();
                return value.ToString(CultureInfo.CurrentCulture);
            }
            set
            {
                foreach (var cell in XL.Cells())
                {
                    SetTyped(cell, value, true);
                }
            }
        }

        public string Text
        {
            get => FirstCell.GetFormattedString();
            set
            {
                foreach (var cell in XL.Cells())
                {
                    cell.Value = value ?? string.Empty;
                }
            }
        }

        public string DisplayText => XL == null ? string.Empty : FirstCell.GetFormattedString();

        public DateTime DateTime
        {
            get => FirstCell.Value.GetDateTime();
            set
            {
                foreach (var cell in XL.Cells())
                {
                    cell.Value = value;
                }
            }
        }

        public string Formula
        {
            get => FirstCell.HasFormula ? "=" + FirstCell.FormulaA1 : null;
            set
            {
                var formula = value != null && value.StartsWith("=", StringComparison.Ordinal) ? value.Substring(1) : value;
                foreach (var cell in XL.Cells())
                {
                    cell.FormulaA1 = formula;
                }
            }
        }

        public string NumberFormat
        {
            get => XL.Style.NumberFormat.Format;
            set => XL.Style.NumberFormat.Format = value;
        }

        public IStyle CellStyle => new StyleImpl(XL);

        public ExcelVAlign VerticalAlignment
        {
            get => CellStyle.VerticalAlignment;
            set => CellStyle.VerticalAlignment = value;
        }

        public ExcelHAlign HorizontalAlignment
        {
            get => CellStyle.HorizontalAlignment;
            set => CellStyle.HorizontalAlignment = value;
        }

        public int IndentLevel
        {
            get => CellStyle.IndentLevel;
            set => CellStyle.IndentLevel = value;
        }

        public double RowHeight
        {
            get => Sheet.XL.Row(Row).Height;
            set => Sheet.XL.Rows(Row, LastRow).Height = value;
        }

        public double ColumnWidth
        {
            get => Sheet.XL.Column(Column).Width;
            set => Sheet.XL.Columns(Column, LastColumn).Width = value;
        }

        public IBorders Borders => new BordersImpl(XL);

        public IConditionalFormats ConditionalFormats => new ConditionalFormatsImpl(this);

        public bool IsMerged => FirstCell.IsMerged();

        public IRange MergeArea
        {
            get
            {
                var merged = FirstCell.MergedRange();
                return merged == null ? null : new RangeImpl(Sheet, merged);
            }
        }

        public int Row => XL?.RangeAddress.FirstAddress.RowNumber ?? 0;

        public int Column => XL?.RangeAddress.FirstAddress.ColumnNumber ?? 0;

        public int LastRow => XL?.RangeAddress.LastAddress.RowNumber ?? 0;

        public int LastColumn => XL?.RangeAddress.LastAddress.ColumnNumber ?? 0;

        public IRange[] Rows => XL == null ? new IRange[0]
            : Enumerable.Range(Row, LastRow - Row + 1).Select(r => Sheet[r, Column, r, LastColumn]).ToArray();

        public IRange[] Columns => XL == null ? new IRange[0]
            : Enumerable.Range(Column, LastColumn - Column + 1).Select(c => Sheet[Row, c, LastRow, c]).ToArray();

        public IRange[] Cells => XL == null ? new IRange[0]
            : XL.Cells(false).Select(c => Sheet[c.Address.RowNumber, c.Address.ColumnNumber]).ToArray();

        public void BorderAround(ExcelLineStyle lineStyle)
        {
            XL.Style.Border.OutsideBorder = BordersImpl.ToXL(lineStyle);
        }

        public IRange Group(ExcelGroupBy groupBy, bool collapse)
        {
            if (groupBy == ExcelGroupBy.ByRows)
            {
                Sheet.XL.Rows(Row, LastRow).Group(collapse);
            }
            else
            {
                Sheet.XL.Columns(Column, LastColumn).Group(collapse);
            }
            return this;
        }

        public void Merge()
        {
            XL.Merge();
        }

        /// <summary>Freezes the rows above and the columns left of this range's first cell.</summary>
        public void FreezePanes()
        {
            Sheet.XL.SheetView.Freeze(Row - 1, Column - 1);
        }

        public void AutofitColumns()
        {
            if (XL != null)
            {
                Sheet.XL.Columns(Column, LastColumn).AdjustToContents(Row, LastRow);
            }
        }

        public void AutofitRows()
        {
            if (XL != null)
            {
                Sheet.XL.Rows(Row, LastRow).AdjustToContents();
            }
        }

        /// <summary>
        /// Writes a value keeping its type. With parseText, text that reads as a number in the current culture is
        /// stored as a number, as XlsIO's Value does.
        /// </summary>
        internal static void SetTyped(IXLCell cell, object value, bool parseText)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    cell.Value = Blank.Value;
                    break;
                case string text:
                    if (parseText && double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var number))
                        cell.Value = number;
                    else
                        cell.Value = text;
                    break;
                case bool flag:
                    cell.Value = flag;
                    break;
                case DateTime date:
                    cell.Value = date;
                    break;
                case TimeSpan time:
                    cell.Value = time;
                    break;
                case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _:
                case long _: case ulong _: case float _: case double _: case decimal _:
                    cell.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;
                default:
                    cell.Value = Convert.ToString(value, CultureInfo.CurrentCulture);
                    break;
            }
        }
    }
}
