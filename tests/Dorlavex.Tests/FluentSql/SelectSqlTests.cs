/*
 * Checks the exact SQL text the fluent builders produce for selects, set operations, window
 * functions, indexes and views, so spacing and line breaks are pinned down. Each chain builds its
 * statement stage by stage and ends in ToSQLOrError. That call gives either the statement ending
 * in a semicolon or a line starting "-- SQL Error:" that carries the builder's message. Some
 * stages return a result wrapper, read through IsSuccess and Value, before the SQL is taken.
 */
using Dorlavex.FluentSql;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Function;
using Dorlavex.FluentSql.Query;
using Xunit;

namespace Dorlavex.Tests.FluentSql
{
    public class SelectSqlTests
    {
        [Fact]
        public void Select_with_join_filter_and_grouping_takes_values_as_parameters()
        {
            var orders = Table.Create("dbo", "Orders").As("o");
            var customers = Table.Create("dbo", "Customers").As("c");

            // Values enter only as VariableName casts, so they print as @region, @from and
            // @minimum rather than as literals, and every column reference prints with the alias
            // given by As.
            var sql = Select.All(customers["Region"], orders["Amount"].Sum())
                .From(orders.InnerJoin(customers).On(orders["CustomerID"].IsEqualTo(customers["ID"])))
                .Where(customers["Region"].IsEqualTo((VariableName)"@region")
                    .And(orders["Placed"].IsGreaterThanOrEqualTo((VariableName)"@from")))
                .GroupBy(customers["Region"])
                .Having(orders["Amount"].Sum().IsGreaterThan((VariableName)"@minimum"))
                .OrderBy(customers["Region"].Ascending())
                .ToSQLOrError();

            // Whitespace is part of the contract. Two spaces follow SELECT, most clauses end with
            // a space before the line break, and the ON condition sits one tab deeper than its
            // join.
            Assert.Equal(
                "SELECT  [c].[Region], SUM([o].[Amount]) \r\n" +
                "FROM [dbo].[Orders] AS [o]\r\n\tINNER JOIN [dbo].[Customers] AS [c]\r\n\t\tON [o].[CustomerID] = [c].[ID] \r\n" +
                "WHERE [c].[Region] = @region AND [o].[Placed] >= @from \r\n" +
                "GROUP BY [c].[Region]\r\nHAVING SUM([o].[Amount]) > @minimum \r\n" +
                "ORDER BY [c].[Region] ASC;",
                sql);
        }

        [Fact]
        public void Having_goes_after_the_grouping_and_leaves_the_grouped_stage_unchanged()
        {
            var grouped = Select.All("Region").From("Sales").GroupBy("Region");
            // Having returns a new result from the grouped stage, and the check on grouped below
            // shows the earlier stage keeps no HAVING.
            var having = grouped.Having(((Identifier)"Region").IsNotNull());

            Assert.True(having.IsSuccess);
            Assert.Contains("GROUP BY [Region]\r\nHAVING [Region] IS NOT NULL", having.Value.SQL);
            Assert.DoesNotContain("HAVING", grouped.Value.SQL);
        }

        [Fact]
        public void A_set_operation_on_the_left_of_another_is_parenthesized()
        {
            // The UNION pair becomes the left operand of Intersect and is wrapped in parentheses,
            // while the right-hand select stays bare.
            var sql = Select.All("Region").From("North").Union(Select.All("Region").From("South"))
                .Intersect(Select.All("Region").From("Active")).Value.ToSQLOrError();

            Assert.Equal(
                "(SELECT  [Region] \r\nFROM [North]\r\nUNION\r\nSELECT  [Region] \r\nFROM [South])\r\n" +
                "INTERSECT\r\nSELECT  [Region] \r\nFROM [Active];",
                sql);
        }

        [Fact]
        public void A_window_with_a_partition_and_an_order_has_no_comma_between_them()
        {
            // Over takes the partition column and OrderBy adds the window ordering, and the two
            // clauses print separated by a single space.
            var rowNumber = Ranking.RowNumber().Over((Identifier)"Region").OrderBy(((Identifier)"Amount").Descending());

            Assert.Equal("ROW_NUMBER() OVER(PARTITION BY [Region] ORDER BY [Amount] DESC)", rowNumber.SQL);
        }

        [Fact]
        public void An_empty_select_list_is_reported_as_an_error_comment()
        {
            // An empty list still builds through From and is reported only when the SQL is
            // produced, as an error comment rather than an exception.
            Assert.Equal("-- SQL Error: Select expression list cannot be empty.", Select.All().From("Sales").ToSQLOrError());
        }

        [Theory]
        [InlineData(false, "CREATE NONCLUSTERED INDEX [IX_Sales] ON [dbo].[Sales] ( [Region] ASC, [Placed] );")]
        [InlineData(true, "CREATE UNIQUE NONCLUSTERED INDEX [IX_Sales] ON [dbo].[Sales] ( [Region] ASC, [Placed] );")]
        public void Index_sql_names_the_table_and_its_columns(bool unique, string expected)
        {
            var index = Index.Create("IX_Sales");
            // One builder serves both cases. Unique inserts UNIQUE before NONCLUSTERED, a column
            // wrapped by Ascending prints ASC, and a bare column name prints with no direction.
            var sql = (unique ? index.Unique() : index)
                .On(Table.Create("dbo", "Sales"), "Region".Ascending(), "Placed")
                .Value.ToSQLOrError();

            Assert.Equal(expected, sql);
        }

        [Fact]
        public void A_view_without_its_select_is_reported_as_an_error_comment()
        {
            // A view with no select still yields text, but only the error comment. Once As
            // supplies a select, its body follows AS on its own lines.
            Assert.Equal("-- SQL Error: Create view statement must have a select expression.", View.Create("dbo", "SalesView").ToSQLOrError());
            Assert.Equal("CREATE VIEW [dbo].[SalesView] \r\nAS \r\nSELECT  [Region] \r\nFROM [Sales];",
                View.Create("dbo", "SalesView").As(Select.All("Region").From("Sales")).Value.ToSQLOrError());
        }
    }
}
