/*
 * Builds a custom total row and inserts it above the existing header rows. Each column gets one
 * kind of entry. The first column gets the label when one is given outside summary view,
 * non-number and merged columns get empty strings, and every other column gets a calculator chosen
 * by its total option. Static columns outside a limit row take their value from a precomputed
 * total row. Every other number column is accumulated over the data rows and then formatted into
 * the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using static Dorlavex.Models.TableResult;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting.Types;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal
{
    public class CustomCalculatedTotalHeader : ICommandHandler<CustomTotalHeaderCommand>
    {
        public void Handle(CustomTotalHeaderCommand command)
        {
            var customTotalHeaderRow = new Row { HeaderRowType = HeaderRowType.CUSTOM };

            var columnTotals = new List<CustomColumnTotal>();
            var sqlColumnsTotals = new List<CustomColumnTotal>();

            foreach (var column in command.Columns)
            {
                var columnIndex = command.Columns.IndexOf(column);
                var columnMode = column.CustomCalculatedTotal;

                // Only the first column takes the label; in summary view, or when there is no
                // label, it is treated like any other column.
                if (columnIndex == 0 && command.HeaderLabel != null && !command.IsSummaryView)
                {
                    customTotalHeaderRow.Values.Add(column.ID, command.HeaderLabel);
                    customTotalHeaderRow.RawValues.Add(column.ID, command.HeaderLabel);
                    continue;
                }

                // Non-number columns get empty raw and display values but no formatted value.
                if (!"Number".Equals(column.DataType))
                {
                    customTotalHeaderRow.RawValues.Add(column.ID, "");
                    customTotalHeaderRow.Values.Add(column.ID, "");
                    continue;
                }

                // Position among unmerged columns, which is where this column's cell sits in the
                // data rows; a merged column gives -1. For example, with columns A, B (merged), C,
                // column C has data index 1.
                var dataIndex = command.Columns.Where(c => c.MergedWith == null).ToList().IndexOf(column);
                var customCalculatedTotal = new CustomColumnTotal
                {
                    ColumnIndex = dataIndex,
                    ColumnId = column.ID,
                    Format = column.Format,
                    Calculator = CustomTotalHelper.GenerateCustomColumnTotalCalculator(columnMode)
                };

                // These totals are not accumulated here. They are filled later from
                // CalculatedTotalRow, and they get no entry at all when that row is missing or has
                // no parseable value for the column.
                if (!command.IsLimitRow && columnMode == ColumnTotalOption.Static)
                {
                    sqlColumnsTotals.Add(customCalculatedTotal);
                    continue;
                }
                // In a limit row, a static column is summed over the supplied rows instead,
                // replacing the StaticTotal the helper returned.
                if (command.IsLimitRow && columnMode == ColumnTotalOption.Static)
                {
                    customCalculatedTotal.Calculator = new CalculateSumTotal();
                }
                // A merged column has no cell of its own in the DataRow, so it gets empty entries.
                if (dataIndex == -1)
                {
                    customTotalHeaderRow.RawValues.Add(column.ID, "");
                    customTotalHeaderRow.Values.Add(column.ID, "");
                    continue;
                }
                columnTotals.Add(customCalculatedTotal);
            }

            if (columnTotals.Count > 0)
            {
                ProcessRows(columnTotals, command.DataRows);
            }

            AddCalculatedValuesToHeader(columnTotals, customTotalHeaderRow, command.AddPrefix);
            AddSQLCalculatedValuesToHeader(sqlColumnsTotals, command, customTotalHeaderRow);

            // Index 0 places the custom total row above every existing header row.
            command.HeaderRows.Insert(0, customTotalHeaderRow);
        }

        private static void ProcessRows(List<CustomColumnTotal> columnTotals, IEnumerable<DataRow> dataRows)
        {
            foreach (var row in dataRows)
            {
                foreach (var columnTotal in columnTotals)
                {
                    var value = row[columnTotal.ColumnIndex];
                    if (value == DBNull.Value)
                    {
                        continue;
                    }

                    var convertedValue = Convert.ToDouble(value);
                    columnTotal.Calculator.AddValue(convertedValue);
                }
            }
        }

        private static void AddSQLCalculatedValuesToHeader(List<CustomColumnTotal> customColumnTotals,
            CustomTotalHeaderCommand command, Row customTotalHeaderRow)
        {
            if (customColumnTotals.Count > 0 && command.CalculatedTotalRow != null)
            {
                foreach (var columnTotal in customColumnTotals)
                {
                    // Columns in this list have the Static option, which the helper maps to
                    // StaticTotal through its default branch; any other calculator type throws.
                    if (!(columnTotal.Calculator is StaticTotal))
                    {
                        throw new ArgumentException("SQL column calculator must be of type StaticTotal",
                            nameof(customColumnTotals));
                    }

                    // The value is parsed with the invariant culture and any number style, so
                    // "1,234.5" gives 1234.5. A missing or unparseable value leaves the column
                    // with no entry.
                    if (command.CalculatedTotalRow.Values.TryGetValue(columnTotal.ColumnId, out var value) && double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var convertedValue))
                    {
                        columnTotal.Calculator.AddValue(convertedValue);
                        FormatRowAndAddToHeader(customTotalHeaderRow, columnTotal.ColumnId, columnTotal.Format, columnTotal.Calculator.GetTotal(), command.AddPrefix);
                    }
                }
            }
        }

        private static void AddCalculatedValuesToHeader(List<CustomColumnTotal> columnTotals, Row customTotalHeaderRow, bool addPrefix)
        {
            foreach (var columnTotal in columnTotals)
            {
                FormatRowAndAddToHeader(customTotalHeaderRow, columnTotal.ColumnId, columnTotal.Format, columnTotal.Calculator.GetTotal(), addPrefix);
            }
        }

        /// <summary>
        /// The raw value is the calculator's number when there is one; otherwise it falls back to
        /// the display text, such as the mode's not-applicable text. With a prefix, RawValues holds
        /// the prefix, a colon and the display text. Without one, RawValues holds the nullable
        /// number, which is null for text-only results.
        /// </summary>
        private static void FormatRowAndAddToHeader(Row customTotalHeaderRow, string columnId, string columnFormat,
            CalculatedTotalResult calculatedTotalResult, bool addPrefix)
        {
            object rawValue;
            string displayValue;
            if (calculatedTotalResult.RawValue.HasValue)
            {
                rawValue = calculatedTotalResult.RawValue;
                displayValue = NumberFormatter.Format(calculatedTotalResult.RawValue, columnFormat);
            }
            else
            {
                rawValue = calculatedTotalResult.DisplayValue;
                displayValue = calculatedTotalResult.DisplayValue;
            }

            if (addPrefix)
            {
                displayValue = calculatedTotalResult.Prefix + ": " + displayValue;
                customTotalHeaderRow.RawValues.Add(columnId, displayValue);
            }
            else
            {
                customTotalHeaderRow.RawValues.Add(columnId, calculatedTotalResult.RawValue);
            }

            // Doubles are written with the invariant culture so the decimal separator does not
            // depend on the current locale; other raw values become their text, or null.
            if (rawValue is double value)
            { 
                customTotalHeaderRow.Values.Add(columnId, value.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                customTotalHeaderRow.Values.Add(columnId, rawValue?.ToString());
            }

            customTotalHeaderRow.FormattedValues.Add(columnId, displayValue);
        }
    }
}
