/*
 * Adds a display string for one cell to a row's FormattedValues, chosen by the column's data type
 * and format. With a format set, Number cells go through NumberFormatter and Date or DateTime
 * cells through DateTime.ToString, which falls back to the default date strings when the format is
 * rejected. Without a format, only Date and DateTime cells get their default strings. DBNull cells
 * and other data types get no entry, so readers of FormattedValues must allow for a missing key.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting
{
    using System;
    using Dorlavex.Models.ProcessedQueryResult;
    using static Dorlavex.Models.TableResult;
    using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting.Types;
    using Shared.CQS;
    using Shared.Extensions;

    /// <summary>
    /// This is the default formatter for standard queries, and used as fallback for Custom Statements.
    /// This adds formatted date/number values to a row based on the column definition.
    /// </summary>
    public class ColumnFormatBasedFormatter : IValueFormatter
    {
        public void Handle(ValueFormatterCommand command)
        {
            AddFormattedValue(command.Column, command.Row, command.CellValue);
        }

        /// <summary>
        /// Formats a date with the column format, falling back to the default Dorlavex date or
        /// date-time string when that format is invalid.
        /// </summary>
        private static void AddFormattedDateValue(IColumn column, Row row, object preFormatValue)
        {
            string formattedValueThatNeedsCapitalising = null;

            try
            {
                // The value is cast to DateTime, and only a FormatException from the format string
                // is caught here.
                formattedValueThatNeedsCapitalising = ((DateTime)preFormatValue).ToString(column.Format);
            }
            catch (FormatException)
            {
                // "Date" columns fall back to the date-only string; any other column reaching this
                // point, which is "DateTime", falls back to the date-time string.
                formattedValueThatNeedsCapitalising = column.DataType == "Date"
                    ? ((DateTime)preFormatValue).ToDorlavexDateString()
                    : ((DateTime)preFormatValue).ToDorlavexDateTimeString();
            }

            row.FormattedValues.Add(column.ID, formattedValueThatNeedsCapitalising);
        }

        private static void AddFormattedNumberValue(IColumn column, Row row, object preFormatValue)
        {
            row.FormattedValues.Add(
                column.ID,
                NumberFormatter.Format(preFormatValue, column.Format));
        }

        private static void AddFormattedValue(IColumn column, Row row, object preFormatValue)
        {
            // A DBNull cell returns before any entry is added.
            if (preFormatValue == DBNull.Value)
            {
                return;
            }

            // A formatted column of any other data type, such as Paragraph, gets no entry.
            if (!string.IsNullOrEmpty(column.Format))
            {
                if (column.DataType == "Number")
                {
                    AddFormattedNumberValue(column, row, preFormatValue);
                }
                else if (column.DataType == "Date" || column.DataType == "DateTime")
                {
                    AddFormattedDateValue(column, row, preFormatValue);
                }
            }
            else
            {
                // Unformatted Number cells are left without an entry; only date columns get a
                // default string.
                if (column.DataType == "Date")
                {
                    row.FormattedValues.Add(column.ID, ((DateTime)preFormatValue).ToDorlavexDateString());
                }
                else if (column.DataType == "DateTime")
                {
                    row.FormattedValues.Add(column.ID, ((DateTime)preFormatValue).ToDorlavexDateTimeString());
                }
            }
        }
    }
}
