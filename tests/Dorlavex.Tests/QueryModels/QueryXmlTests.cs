/*
 * Builds one sample query through the fluent QueryXmlBuilder and checks it from several sides.
 * Tests cover saving to XML and reading it back, how a second selection on the same dimension is
 * grouped with the first, and how a database mapping filled by walking the query renames every
 * part it found. Further tests cover the query kinds that follow from the mode alone, and
 * comparing columns with or without their headers.
 */
using System;
using System.Linq;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.QueryModels
{
    public class QueryXmlTests
    {
        /// <summary>
        /// Returns a new query on every call, so a test can change its copy and still compare
        /// against a fresh one, as the round-trip test does with Equals.
        /// </summary>
        private static QueryXml SalesByRegion()
        {
            return new QueryXmlBuilder()
                .WithMode("Period")
                .WithKind("Table")
                .WithDimension("Customer")
                .WithStream("Actual")
                .WithMeasures("Sales", "Margin")
                .WithDefinedPeriod("Last 12 Months")
                .WithCodeAndNameProperties("Customer")
                .AddNestedLevel("Region")
                .AddEntitySelection("Region", "NORTH", "SOUTH")
                .AddPropertySelection("Customer", "Type", QueryXml.SearchType.StartsWith, "Retail")
                .AddMeasureSelection(QueryXml.Condition.GreaterThan, "Customer", "1000", "Budget", "Sales",
                    new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), "Month")
                .WithMatrix("Product", "P1")
                .WithVarianceStreams("Budget");
        }

        [Fact]
        public void A_query_saved_as_xml_reads_back_the_same()
        {
            var xml = SalesByRegion().ToString();

            var read = QueryXml.FromXml(xml);

            Assert.StartsWith("<Query>", xml);
            // Serialising the query read back must give the same text, so FromXml loses nothing
            // the builder set and changes no order.
            Assert.Equal(xml, read.ToString());
            Assert.Equal("Period", read.View.Mode);
            Assert.Equal(new[] { "Sales", "Margin" }, read.View.Measures.Select(m => m.Name));
            Assert.Equal(new[] { "Code", "Name" }, read.Properties("Customer"));
            Assert.Equal("Region", read.View.Levels.TopSummaryDimension);
            // Adding the nested Region level is expected to make Region the top summary dimension
            // and give two total levels.
            Assert.Equal(2, read.View.GetTotalLevelCount());
            Assert.Equal(new[] { "NORTH", "SOUTH" }, read.Selections.Single(s => s.Dimension == "Region").Entities.Select(e => e.Link));
            var measureSelection = read.GetAllFlatCriteria().Single(s => s.Type == QueryXml.CriteriaType.Measure);
            Assert.Equal(new DateTime(2024, 12, 31), measureSelection.DataPointBase.MomentEnd.ToDateTime());
            // The used streams are expected in the order Budget, Actual, even though Actual was
            // set on the view before either Budget use was added.
            Assert.Equal(new[] { "Budget", "Actual" }, read.GetUsedStreams());
            Assert.True(read.Equals(SalesByRegion(), QueryXml.ComparisonTolerance.ExactMatch));
        }

        [Fact]
        public void A_second_selection_on_a_dimension_is_grouped_with_the_first()
        {
            var query = SalesByRegion();
            // Wrapping the existing query in a builder adds to it in place; Region already has an
            // entity selection, so the new property selection is expected to join it under one
            // group node.
            new QueryXmlBuilder(query).AddPropertySelection("Region", "Manager", QueryXml.SearchType.Any, "Smith");

            var group = query.Selections.Single(s => s.Dimension == "Region");
            Assert.Equal(QueryXml.CriteriaType.Group, group.Type);
            Assert.Equal(new[] { QueryXml.CriteriaType.Entity, QueryXml.CriteriaType.Property }, group.Selections.Select(s => s.Type).ToArray());
            // Four flat criteria are expected: the Region entity and property selections inside
            // the group, plus the Customer property and measure selections, so the group node
            // itself is not counted.
            Assert.Equal(4, query.GetAllFlatCriteria().Count);
        }

        [Fact]
        public void A_visitor_walks_every_named_part_and_mapping_renames_them()
        {
            var query = SalesByRegion();
            var mapping = new Mapping.DatabaseMapping();
            // PopulateFrom walks the query and records each dimension, stream and measure name
            // once, in the order first met; Customer appears in several places but only once in
            // the list.
            mapping.PopulateFrom(query);

            Assert.Equal(new[] { "Customer", "Region", "Product" }, mapping.Dimensions.Select(d => d.FromName));
            Assert.Equal(new[] { "Actual", "Budget" }, mapping.Streams.Select(s => s.FromName));
            Assert.Equal(new[] { "Sales", "Margin" }, query.GetUsedMeasures());

            // Only ToName is changed here, and ApplyTo then writes the new names into the levels,
            // the selections, the view measures and the measure selection's data point.
            mapping.Dimensions.GetMatchingMapping("Region").ToName = "Area";
            mapping.Measures.GetMatchingMapping("Sales").ToName = "Revenue";
            mapping.ApplyTo(query);

            Assert.Equal("Area", query.View.Levels.Single().Name);
            Assert.Equal("Area", query.Selections.First().Dimension);
            Assert.Equal(new[] { "Revenue", "Margin" }, query.View.Measures.Select(m => m.Name));
            Assert.Equal("Revenue", query.GetAllFlatCriteria().Single(s => s.Type == QueryXml.CriteriaType.Measure).DataPointBase.Measure.Name);
        }

        [Theory]
        [InlineData("FinancePAndL", true, true, false)]
        [InlineData("FinanceTrialBalance", true, false, false)]
        [InlineData("CompanyStream", false, false, true)]
        [InlineData("Period", false, false, false)]
        public void The_mode_decides_the_kind_of_query(string mode, bool isFinance, bool isCustomisableStatement, bool isCompany)
        {
            // Only the mode is set, so each flag depends on the mode alone: both finance modes
            // count as finance, only FinancePAndL as a customisable statement, and only
            // CompanyStream as company.
            var query = new QueryXmlBuilder().WithMode(mode).QueryXml;

            Assert.Equal(isFinance, query.IsFinance());
            Assert.Equal(isCustomisableStatement, query.IsCustomisableStatement());
            Assert.Equal(isCompany, query.IsCompany());
        }

        [Fact]
        public void Column_headers_are_ignored_only_when_the_tolerance_allows()
        {
            // The two columns share the expression and differ only in header, so the tolerance
            // alone decides the result.
            QueryXml.Column a = new QueryXmlColumnBuilder().WithExpression("[1]-[2]").WithHeader("Gap");
            QueryXml.Column b = new QueryXmlColumnBuilder().WithExpression("[1]-[2]").WithHeader("Difference");

            Assert.False(QueryXml.EqualityWithToleranceComparer<QueryXml.Column>.Equals(new[] { a }, new[] { b }, QueryXml.ComparisonTolerance.ExactMatch));
            Assert.True(QueryXml.EqualityWithToleranceComparer<QueryXml.Column>.Equals(new[] { a }, new[] { b }, QueryXml.ComparisonTolerance.IgnoreColumnAliases));
            // The comparison leaves the header of a unchanged.
            Assert.Equal("Gap", a.Header);
        }
    }
}
