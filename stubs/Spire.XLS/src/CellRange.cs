// Stand-in for Spire.Xls.CellRange over a ClosedXML IXLRange: values, number formats, styles, merging, sizes and
// conditional formats of one cell or a block of cells. Setters apply to every cell of the range; getters read its
// first cell.
using System;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;
using Spire.Xls.Core.Spreadsheet.Collections;

namespace Spire.Xls
{
    public class CellRange
    {
        internal CellRange(Worksheet worksheet, IXLRange range)
        {
            Worksheet = worksheet;
            XL = range;
        }

        internal Worksheet Worksheet { get; }

        internal IXLRange XL { get; }

        private IXLCell FirstCell => XL.FirstCell();

        public int Row => XL.RangeAddress.FirstAddress.RowNumber;

        public int Column => XL.RangeAddress.FirstAddress.ColumnNumber;

        public int LastRow => XL.RangeAddress.LastAddress.RowNumber;

        public int LastColumn => XL.RangeAddress.LastAddress.ColumnNumber;

        public CellStyle Style => new CellStyle(XL);

        /// <summary>
        /// The value as text. Like Spire, a text that reads as a number in the current culture is stored as a number.
        /// </summary>
        public string Value
        {
            get => FirstCell.Value.ToString(CultureInfo.CurrentCulture);
            set
            {
                XLCellValue cellValue;
                if (value == null)
                {
                    cellValue = Blank.Value;
                }
                else if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var number))
                {
                    cellValue = number;
                }
                else
                {
                    cellValue = value;
                }
                SetAll(cellValue);
            }
        }

        /// <summary>The value with its own type: numbers, dates, booleans and texts keep their kind.</summary>
        public object Value2
        {
            get
            {
                var value = FirstCell.Value;
                switch (value.Type)
                {
                    case XLDataType.Blank: return null;
                    case XLDataType.Boolean: return value.GetBoolean();
                    case XLDataType.Number: return value.GetNumber();
                    case XLDataType.DateTime: return value.GetDateTime();
                    case XLDataType.TimeSpan: return value.GetTimeSpan();
                    default: return value.ToString(CultureInfo.CurrentCulture);
                }
            }
            set => SetAll(ToCellValue(value));
        }

        /// <summary>The value stored as text, never converted.</summary>
        public string Text
        {
            get => FirstCell.GetFormattedString();
            set => SetAll(value == null ? Blank.Value : (XLCellValue)value);
        }

        /// <summary>Stores a date; a cell still in the General format gets the short date format.</summary>
        public DateTime DateTimeValue
        {
            get => FirstCell.GetDateTime();
            set
            {
                SetAll(value);
                foreach (var cell in XL.Cells())
                {
                    if (cell.Style.NumberFormat.NumberFormatId <= 0 && string.IsNullOrEmpty(cell.Style.NumberFormat.Format))
                    {
                        cell.Style.NumberFormat.NumberFormatId = 14;
                    }
                }
            }
        }

        public string NumberFormat
        {
            get => FirstCell.Style.NumberFormat.Format;
            set => XL.Style.NumberFormat.Format = value;
        }

        public double ColumnWidth
        {
            get => Worksheet.XL.Column(Column).Width;
            set
            {
                for (var column = Column; column <= LastColumn; column++)
                {
                    Worksheet.XL.Column(column).Width = value;
                }
            }
        }

        public double RowHeight
        {
            get => Worksheet.XL.Row(Row).Height;
            set
            {
                for (var row = Row; row <= LastRow; row++)
                {
                    Worksheet.XL.Row(row).Height = value;
                }
            }
        }

        public bool HasMerged => FirstCell.IsMerged();

        /// <summary>The merged area the range's first cell lies in, or null when it is not merged.</summary>
        public CellRange MergeArea
        {
            get
            {
                var merged = FirstCell.MergedRange();
                return merged == null ? null : new CellRange(Worksheet, merged);
            }
        }

        public CellRange[] Columns =>
            Enumerable.Range(Column, LastColumn - Column + 1).Select(c => Worksheet[Row, c, LastRow, c]).ToArray();

        public CellRange[] Rows =>
            Enumerable.Range(Row, LastRow - Row + 1).Select(r => Worksheet[r, Column, r, LastColumn]).ToArray();

        public XlsConditionalFormats ConditionalFormats => new XlsConditionalFormats(this);

        /// <summary>Merges the range; merged areas it overlaps are taken into it.</summary>
        public void Merge()
        {
            foreach (var overlapping in Worksheet.XL.MergedRanges.Where(m => m.Intersects(XL)).ToList())
            {
                overlapping.Unmerge();
            }
            XL.Merge();
        }

        private void SetAll(XLCellValue value)
        {
            foreach (var cell in XL.Cells())
            {
                cell.Value = value;
            }
        }

        private static XLCellValue ToCellValue(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return Blank.Value;
                case string text:
                    return text;
                case bool flag:
                    return flag;
                case DateTime date:
                    return date;
                case TimeSpan time:
                    return time;
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _:
                case long _: case ulong _: case float _: case double _: case decimal _:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }
    }
}
