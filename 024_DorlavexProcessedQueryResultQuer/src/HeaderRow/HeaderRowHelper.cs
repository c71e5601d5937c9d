/*
 * Builds one header row of column totals from a command's columns and data rows. A first pass
 * gives every column a cell. The first column gets the label, unless this is summary view or there
 * is no label. Columns other than "Number" get blanks, and each Number column gets a total
 * calculator for the requested mode. A second pass feeds every non-null cell into its calculator.
 * A last pass writes each total as a raw value, a formatted value and a string value.
 */
using System;
using System.Collections.Generic;
using static Dorlavex.Models.TableResult;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting.Types;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow
{
    using ResultModels.StandardResult;
    using RowHeaderTypes = ResultModels.StandardResult.HeaderRowType;
    using TableRow = Models.TableResult.Row;

    public class HeaderRowHelper
    {
        public static TableRow GenerateHeaderRow(RowHeaderTypes rowType, HeaderRowCommand command, ColumnTotalOption columnMode)
        {
            var newRow = new TableRow {HeaderRowType = rowType};
            var columnTotals = new List<CustomColumnTotal>();

            foreach (var column in command.Columns)
            {
                var columnIndex = command.Columns.IndexOf(column);
                // In summary view, or when there is no label, the first column is treated like any
                // other and can receive a total.
                if (columnIndex == 0 && command.HeaderLabel != null && !command.IsSummaryView)
                {
                    newRow.Values.Add(column.ID, command.HeaderLabel);
                    newRow.RawValues.Add(column.ID, command.HeaderLabel);
                    continue;
                }
                if (!"Number".Equals(column.DataType))
                {
                    newRow.RawValues.Add(column.ID, "");
                    newRow.Values.Add(column.ID, "");
                    continue;
                }
                // The position in Columns is stored because it is used later as the index into
                // each DataRow, so the two orders must match.
                var customCalculatedTotal = new CustomColumnTotal {ColumnIndex = columnIndex, ColumnId = column.ID, Format = column.Format};

                customCalculatedTotal.Calculator = CustomTotalHelper.GenerateCustomColumnTotalCalculator(columnMode);
                columnTotals.Add(customCalculatedTotal);
            }

            foreach (var dataRow in command.DataRows)
            {
                foreach (var customColumnTotal in columnTotals)
                {
                    var rowValue = dataRow[customColumnTotal.ColumnIndex];
                    // DBNull cells are never passed to the calculator, so they do not count as
                    // zero.
                    if (rowValue != DBNull.Value)
                    {
                        var doubleValue = Convert.ToDouble(rowValue);
                        customColumnTotal.Calculator.AddValue(doubleValue);
                    }
                }
            }

            foreach (var columnTotal in columnTotals)
            {
                var calculatedTotalResult = columnTotal.Calculator.GetTotal();
                var formattedValue = NumberFormatter.Format(calculatedTotalResult.RawValue, columnTotal.Format);
                newRow.RawValues.Add(columnTotal.ColumnId, calculatedTotalResult.RawValue);
                newRow.FormattedValues.Add(columnTotal.ColumnId, formattedValue);
                // Only total cells get FormattedValues. Values holds the unformatted total as
                // text, and the label and blank cells appear only in Values and RawValues.
                newRow.Values.Add(columnTotal.ColumnId, calculatedTotalResult.RawValue.ToString());
            }

            return newRow;
        }
    }
}
