/*
 * Exercises the table-result pieces one at a time on a four-row raw table of Name, Sales and Cost,
 * in which East's Sales is empty. It covers paging in FromDataTable, sum and average header rows,
 * and the order and guards of conditional formatting. It also covers custom total rows per column
 * option, merged columns, concatenated property columns and cell value formatting. RawResult and
 * Rule are shared fixtures, and each test builds its own TableResult from a fresh table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow.AvgHeader;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow.SumHeader;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult.PropertyConcatenation;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.ProcessedQueryResult
{
    /// <summary>
    /// A raw query result (a DataTable) made into a table result with its total rows and
    /// conditional formatting, through 024's own classes.
    /// </summary>
    public class TableResultProcessingTests
    {
        /// <summary>
        /// Sales over its non-empty cells sums to 120.5 + 80 + 40 = 240.5, and Cost sums to 100 +
        /// 90 + 30 + 20 = 240. East's DBNull Sales is the empty-value case.
        /// </summary>
        private static DataTable RawResult()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Sales", typeof(decimal));
            table.Columns.Add("Cost", typeof(decimal));
            table.Rows.Add("North", 120.5m, 100m);
            table.Rows.Add("South", 80m, 90m);
            table.Rows.Add("East", DBNull.Value, 30m);
            table.Rows.Add("West", 40m, 20m);
            return table;
        }

        /// <summary>
        /// Builds a rule on one column, Sales by default. When compareColumn is given, the rule
        /// compares each cell with that column's value in the same row, and the tests pass a null
        /// Value then.
        /// </summary>
        private static ConditionalFormattingRule Rule(int order, ConditionalFormattingCondition condition, string value, int red, string column = "Sales", string compareColumn = null) =>
            new ConditionalFormattingRule
            {
                Order = order,
                Condition = condition,
                Value = value,
                Columns = { new ConditionalFormattingColumn { ID = column } },
                CompareColumn = compareColumn == null ? null : new ConditionalFormattingColumn { ID = compareColumn },
                Colour = new Colour { Alpha = 1, Red = red }
            };

        [Fact]
        public void A_raw_result_becomes_a_table_with_totals_and_conditional_formatting()
        {
            var raw = RawResult();
            // take = 3 keeps North, South and East in Rows, while TotalRowCount still counts all
            // four rows.
            var result = TableResult.FromDataTable(raw, new TableRequest { take = 3 }, "Name");
            // Only numeric columns get the format, which the sum row then uses for its
            // FormattedValues.
            foreach (var column in result.Columns.Where(c => c.DataType == "Number"))
            {
                column.Format = "#,##0.00";
            }

            // Both handlers share one command and append to the same HeaderRows list, sum first
            // and then average, which fixes the indexes used below.
            var command = new HeaderRowCommand { Columns = result.Columns, HeaderRows = result.HeaderRows, HeaderLabel = "Total", DataRows = raw.AsEnumerable() };
            // DataRows is the whole raw table, so the totals include West even though take leaves
            // it out of Rows.
            new CalculateSumHeader().Handle(command);
            new CalculateAvgHeader().Handle(command);

            var formatter = ConditionalFormatterFactory.Create(
                new ConditionalFormatting { Rules = { Rule(1, ConditionalFormattingCondition.GreaterThan, "100", 200), Rule(2, ConditionalFormattingCondition.LessThan, null, 50, compareColumn: "Cost") } },
                raw.Columns, false, "Grid");
            // Formatting is applied per row after the header rows are built, so it touches data
            // rows only.
            result.Rows.ForEach(formatter.Apply);

            Assert.Equal(new[] { "North", "South", "East" }, result.Rows.Select(r => r.Key));
            Assert.Equal(4, result.TotalRowCount);
            Assert.Equal(new[] { "Text", "Number", "Number" }, result.Columns.Select(c => c.DataType));

            var sum = result.HeaderRows[0];
            Assert.Equal(HeaderRowType.SUM, sum.HeaderRowType);
            Assert.Equal("Total", sum.Values["Name"]);
            // 120.5 + 80 + 40 = 240.5; East's empty cell adds nothing to the sum.
            Assert.Equal(240.5, (double)sum.RawValues["Sales"]);
            Assert.Equal(240.5.ToString("#,##0.00"), sum.FormattedValues["Sales"]);
            Assert.Equal(240d, (double)sum.RawValues["Cost"]);
            // The average counts only the cells that hold a value: 240.5 / 3.
            Assert.Equal("Total", result.HeaderRows[1].Values["Name"]);
            // Rounded to two places because 240.5 / 3 is 80.1666..., which does not compare
            // exactly.
            Assert.Equal(80.17, Math.Round((double)result.HeaderRows[1].RawValues["Sales"], 2));

            // North is over 100; South is below its cost; East's empty value meets neither rule.
            Assert.Equal(200, result.Rows[0].Styles["Sales"].ConditionalFormatting.Red);
            // South's 80 is below its Cost of 90, so rule 2 gives red 50. North, at 120.5 against
            // 100, is not below its cost, and it has already matched rule 1.
            Assert.Equal(50, result.Rows[1].Styles["Sales"].ConditionalFormatting.Red);
            // An empty Sales value satisfies neither rule, so no Styles entry is made at all.
            Assert.Empty(result.Rows[2].Styles);
        }

        /// <summary>
        /// The rules are listed out of order, so this shows that Order, not list position, decides
        /// which rule is tried first.
        /// </summary>
        [Fact]
        public void The_first_matching_rule_wins_a_cell()
        {
            var raw = RawResult();
            var result = TableResult.FromDataTable(raw, new TableRequest(), "Name");
            var formatter = ConditionalFormatterFactory.Create(
                new ConditionalFormatting { Rules = { Rule(2, ConditionalFormattingCondition.GreaterThan, "10", 1), Rule(1, ConditionalFormattingCondition.GreaterThanOrEqual, "120.5", 2) } },
                raw.Columns, false, "Grid");

            formatter.Apply(result.Rows[0]);
            formatter.Apply(result.Rows[3]);

            // North's 120.5 meets both rules; the Order 1 rule (>= 120.5) wins with red 2.
            Assert.Equal(2, result.Rows[0].Styles["Sales"].ConditionalFormatting.Red);
            // West's 40 meets only > 10, so the Order 2 rule gives red 1.
            Assert.Equal(1, result.Rows[3].Styles["Sales"].ConditionalFormatting.Red);
        }

        [Theory]
        [InlineData(true, "Grid")]
        [InlineData(false, "Chart")]
        public void Financial_statements_and_other_views_get_no_formatting(bool isFinancialStatement, string kind)
        {
            var raw = RawResult();
            var result = TableResult.FromDataTable(raw, new TableRequest(), "Name");
            var formatter = ConditionalFormatterFactory.Create(
                new ConditionalFormatting { Rules = { Rule(1, ConditionalFormattingCondition.GreaterThan, "0", 1) } }, raw.Columns, isFinancialStatement, kind);

            // North's 120.5 is over 0, yet no style appears, because a financial statement or a
            // Chart kind turns formatting off.
            formatter.Apply(result.Rows[0]);

            Assert.Empty(result.Rows[0].Styles);
        }

        [Fact]
        public void A_colour_out_of_range_is_refused()
        {
            // A red of 300 makes Create throw NotValidException when the formatter is built,
            // before any row is formatted.
            var rule = Rule(1, ConditionalFormattingCondition.Equal, "1", 300);

            Assert.Throws<NotValidException>(() => ConditionalFormatterFactory.Create(new ConditionalFormatting { Rules = { rule } }, RawResult().Columns, false, "Grid"));
        }

        /// <summary>
        /// Sum gives 240.5. Median of 120.5, 80 and 40 gives 80, with the empty cell skipped.
        /// Static takes the query's 999.5, except on a limit row, where the expected value is the
        /// 240.5 sum.
        /// </summary>
        [Theory]
        [InlineData(ColumnTotalOption.Sum, false, "240.5")]
        [InlineData(ColumnTotalOption.Median, false, "80")]
        [InlineData(ColumnTotalOption.Static, false, "999.5")]
        [InlineData(ColumnTotalOption.Static, true, "240.5")]
        public void A_custom_total_row_uses_each_columns_own_total(ColumnTotalOption option, bool isLimitRow, string expected)
        {
            var raw = RawResult();
            var result = TableResult.FromDataTable(raw, new TableRequest(), "Name");
            foreach (var column in result.Columns)
            {
                // Every column gets the same option; Name is text and gets the row label instead
                // of a total.
                column.DataType = column.ID == "Name" ? "Text" : "Number";
                column.CustomCalculatedTotal = option;
            }
            // The total the query worked out itself, used by Static columns unless the row is a limit row.
            var calculatedTotalRow = new TableResult.Row { Values = { ["Sales"] = "999.5", ["Cost"] = "240" } };

            new CustomCalculatedTotalHeader().Handle(new CustomTotalHeaderCommand
            {
                Columns = result.Columns, HeaderRows = result.HeaderRows, HeaderLabel = "Total", DataRows = raw.AsEnumerable(),
                CalculatedTotalRow = calculatedTotalRow, IsLimitRow = isLimitRow
            });

            // The custom handler adds exactly one CUSTOM header row, not separate sum or average
            // rows.
            var row = Assert.Single(result.HeaderRows);
            Assert.Equal(HeaderRowType.CUSTOM, row.HeaderRowType);
            Assert.Equal("Total", row.Values["Name"]);
            Assert.Equal(expected, row.Values["Sales"]);
        }

        [Fact]
        public void A_merged_column_gets_an_empty_custom_total()
        {
            var raw = RawResult();
            var result = TableResult.FromDataTable(raw, new TableRequest(), "Name");
            foreach (var column in result.Columns)
            {
                column.DataType = column.ID == "Name" ? "Text" : "Number";
                column.CustomCalculatedTotal = ColumnTotalOption.Sum;
            }
            // Cost is merged with Sales, and afterwards Cost's total is empty while Sales keeps
            // its own 240.5.
            result.Columns.Single(c => c.ID == "Cost").MergeWithColumn(result.Columns.Single(c => c.ID == "Sales"));

            new CustomCalculatedTotalHeader().Handle(new CustomTotalHeaderCommand { Columns = result.Columns, HeaderRows = result.HeaderRows, HeaderLabel = "Total", DataRows = raw.AsEnumerable() });

            var row = Assert.Single(result.HeaderRows);
            Assert.Equal("240.5", row.Values["Sales"]);
            Assert.Equal("", row.Values["Cost"]);
        }

        [Fact]
        public void Concatenated_properties_keep_an_empty_part_for_an_empty_number()
        {
            var raw = new DataTable();
            raw.Columns.Add("Code", typeof(string));
            raw.Columns.Add("Size", typeof(decimal));
            raw.Columns.Add("Sales", typeof(decimal));
            raw.Rows.Add("C1", 2.50m, 10m);
            raw.Rows.Add("C2", DBNull.Value, 20m);
            var metadata = new Dorlavex.Database.Metadata.DatabaseMetadata();
            metadata.Dimensions.Add(new Dorlavex.Database.Metadata.Dimension { Name = "Customer" });

            var table = new CreateDataTableWithConcatenatedPropertyColumns().Handle(new CreateDataTableWithConcatenatedPropertyColumnsQuery
            {
                OriginalResult = raw, DatabaseMetadata = metadata,
                Query = new QueryXmlBuilder().WithDimension("Customer").WithPropertiesForOneDimensionOnly("Customer", true, "Size")
            });

            // Size is concatenated into Code with "|". 2.50m becomes "2.5", and DBNull leaves an
            // empty part that still keeps the separator, giving "C2|".
            Assert.Equal(new[] { "C1|2.5", "C2|" }, table.AsEnumerable().Select(r => r["Code"]));
        }

        /// <summary>
        /// "0.0" rounds 1234.56 to 1234.6, and a Number with no format writes no formatted value. A
        /// Date with no format drops the time, and a DateTime with no format shows seconds.
        /// </summary>
        [Theory]
        [InlineData("Number", "0.0", 1234.56, "1234.6")]
        [InlineData("Number", null, 1234.56, null)]
        [InlineData("Date", "yyyy MM", "2024-03-05", "2024 03")]
        [InlineData("Date", null, "2024-03-05 10:30", "2024-03-05")]
        [InlineData("DateTime", null, "2024-03-05 10:30", "2024-03-05 10:30:00")]
        public void Cell_values_are_formatted_by_their_columns_type_and_format(string dataType, string format, object value, string expected)
        {
            var table = new DataTable();
            table.Columns.Add("Value", typeof(object));
            var column = new TableResult.Column(table.Columns[0]) { DataType = dataType, Format = format };
            var row = new TableResult.Row();
            // InlineData cannot hold a DateTime, so dates are passed as strings and parsed with
            // the invariant culture; numbers pass through as double.
            var cellValue = value is string text ? DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture) : value;

            new ColumnFormatBasedFormatter().Handle(new ValueFormatterCommand { Column = column, Row = row, CellValue = cellValue });

            // Swapping ',' for '.' makes the check independent of the current culture's
            // separators; a missing entry compares as null.
            Assert.Equal(expected, row.FormattedValues.TryGetValue("Value", out var formatted) ? formatted.Replace(',', '.') : null);
        }
    }
}
