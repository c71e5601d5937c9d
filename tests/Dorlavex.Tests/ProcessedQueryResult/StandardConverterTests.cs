/*
 * Drives StandardQueryResultToTableResultConverter.Handle end to end from a hand-built query XML,
 * metadata and raw main and total tables. The first test checks the data rows, the query's own
 * total row, a sum row and a conditional-formatting colour. The second checks row keys built from
 * a date and a number property, including rows where both are DBNull. Each call supplies its links
 * generator, settings reader, value formatter and conditional formatter through
 * ResourceDependencies, so the converter runs without other services.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.ProcessedQueryResult
{
    /// <summary>
    /// A raw query result turned into the table result by 024's entry point.
    /// </summary>
    public class StandardConverterTests
    {
        [Fact]
        public void A_grid_result_becomes_rows_with_a_sum_row_and_conditional_formatting()
        {
            // A single rule colours Sales cells greater than 100 with red 200.
            var rules = new ConditionalFormatting { Rules = { new ConditionalFormattingRule { Order = 1, Condition = ConditionalFormattingCondition.GreaterThan, Value = "100", Columns = { new ConditionalFormattingColumn { ID = "Sales" } }, Colour = new Colour { Alpha = 1, Red = 200 } } } };
            // WithShowSum asks for the SUM header row that is checked below, next to the query's
            // TOTAL row.
            QueryXml queryXml = new QueryXmlBuilder().WithMode("Total").WithKind("Grid").WithDimension("Customer").WithCodeProperty("Customer").WithMeasures("Sales").WithShowSum(true).WithConditionalFormatting(rules);
            var metadata = new DatabaseMetadata { DatabaseName = "Cube1" };
            metadata.Dimensions.Add(new Dimension { ID = 3, Name = "Customer", ParentID = -1, Properties = new List<Property> { new Property("Code", "Text", 1) { Title = "Code" } } });
            var main = new DataTable();
            main.Columns.Add("Code", typeof(string));
            main.Columns.Add("Sales", typeof(decimal));
            main.Rows.Add("C1", 150m);
            main.Rows.Add("C2", 50m);
            // Clone copies the columns but not the rows, so the total table holds only the row
            // with 999.
            var total = main.Clone();
            total.Rows.Add("", 999m);

            // The conditional formatter is built from the same rules and main's columns, with the
            // Grid kind and no financial statement.
            var result = new StandardQueryResultToTableResultConverter().Handle(new StandardQueryResultToTableResultConverterQuery
            {
                QueryXml = queryXml,
                DatabaseMetadata = metadata,
                QueryResult = new Dorlavex.Query.QueryResult { Main = main, Total = total, Formatting = new List<string> { "", "#,##0.00" } },
                TableRequest = new TableRequest(),
                CancellationToken = global::Shared.Threading.EmptyCancellationToken.GetInstance(),
                Resources = new StandardQueryResultToTableResultConverterQuery.ResourceDependencies
                {
                    PropertyColumnLinksGenerator = new ExternalOnlyLinksGenerator(),
                    SettingsReader = name => null,
                    ValueFormatter = new ColumnFormatBasedFormatter(),
                    ConditionalFormatter = ConditionalFormatterFactory.Create(rules, main.Columns, false, "Grid")
                }
            });

            // Data rows keep main's order, and their Code values come through unchanged.
            Assert.Equal(new[] { "C1", "C2" }, result.Rows.Select(r => r.Values["Code"]));
            // The query's own total comes first; the sum row adds up the rows shown.
            Assert.Equal("999", result.HeaderRows.Single(r => r.HeaderRowType == HeaderRowType.TOTAL).Values["Sales"]);
            // The sum row adds the shown rows, 150 + 50 = 200, and ignores the 999 the query
            // reported as its total.
            Assert.Equal(200.0, (double)result.HeaderRows.Single(r => r.HeaderRowType == HeaderRowType.SUM).RawValues["Sales"]);
            // C1's 150 is over 100 and gets the rule's red; C2's 50 is not, and it gets no style
            // entry at all.
            Assert.Equal(200, result.Rows[0].Styles["Sales"].ConditionalFormatting.Red);
            Assert.Empty(result.Rows[1].Styles);
        }

        [Fact]
        public void Empty_date_and_number_key_properties_give_empty_key_parts()
        {
            // Customer is read through two non-text properties, Opened as Date and Size as Number,
            // so the row key is built from them.
            QueryXml queryXml = new QueryXmlBuilder().WithMode("Total").WithKind("Grid").WithDimension("Customer").WithPropertiesForOneDimensionOnly("Customer", false, "Opened", "Size").WithMeasures("Sales");
            var metadata = new DatabaseMetadata { DatabaseName = "Cube1" };
            metadata.Dimensions.Add(new Dimension { ID = 3, Name = "Customer", ParentID = -1, Properties = new List<Property> { new Property("Opened", "Date", 1), new Property("Size", "Number", 2) } });
            var main = new DataTable();
            main.Columns.Add("Opened", typeof(System.DateTime));
            main.Columns.Add("Size", typeof(decimal));
            main.Columns.Add("Sales", typeof(decimal));
            main.Rows.Add(new System.DateTime(2024, 3, 5), 2.50m, 150m);
            // The second row holds DBNull for both key properties, which is the empty case being
            // tested.
            main.Rows.Add(System.DBNull.Value, System.DBNull.Value, 50m);

            // The total table is an empty clone of main, and there are no rules, so only the row
            // keys matter here.
            var result = new StandardQueryResultToTableResultConverter().Handle(new StandardQueryResultToTableResultConverterQuery
            {
                QueryXml = queryXml,
                DatabaseMetadata = metadata,
                QueryResult = new Dorlavex.Query.QueryResult { Main = main, Total = main.Clone(), Formatting = new List<string> { "", "", "" } },
                TableRequest = new TableRequest(),
                CancellationToken = global::Shared.Threading.EmptyCancellationToken.GetInstance(),
                Resources = new StandardQueryResultToTableResultConverterQuery.ResourceDependencies
                {
                    PropertyColumnLinksGenerator = new ExternalOnlyLinksGenerator(),
                    SettingsReader = name => null,
                    ValueFormatter = new ColumnFormatBasedFormatter(),
                    ConditionalFormatter = ConditionalFormatterFactory.Create(new ConditionalFormatting(), main.Columns, false, "Grid")
                }
            });

            // The key joins the property values with "|". The date becomes yyyy-MM-dd and 2.50m
            // becomes 2.5 with no trailing zero. DBNull becomes an empty part, so the second key
            // is just the separator.
            Assert.Equal(new[] { "2024-03-05|2.5", "|" }, result.Rows.Select(r => r.Key));
        }
    }
}
