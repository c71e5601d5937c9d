/*
 * Checks paging helpers over an in-memory query of five named rows and over a small DataTable:
 * sorting, filtering, skipping and taking while counting the matches, falling back to a default
 * sort column, totalling grid columns and collapsing nested filter groups.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.ContextHelpers;
using Shared.Helpers;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class PagingTests
    {
        public class Row
        {
            public int ID { get; set; }
            public string Name { get; set; }
        }

        public class NameRequest : PageRequest
        {
            [FilterProperty(matchType: FilterPropertyMatchType.Like)]
            public string Name { get; set; }
        }

        /// <summary>
        /// IDs follow the array order, so delta is 1, alpha 2, charlie 3, bravo 4 and echo 5; the
        /// names are lowercased, so a name sort gives alpha, bravo, charlie, delta, echo.
        /// </summary>
        private static IQueryable<Row> Rows() => new[] { "delta", "alpha", "Charlie", "bravo", "echo" }
            .Select((n, i) => new Row { ID = i + 1, Name = n.ToLower() }).ToList().AsQueryable();

        /// <summary>
        /// A take of 0 returns every row after the skip: skip 4 with take 0 leaves only echo, and
        /// the total stays 5 whatever the page.
        /// </summary>
        [Theory]
        [InlineData(0, 0, new[] { "alpha", "bravo", "charlie", "delta", "echo" })]
        [InlineData(1, 2, new[] { "bravo", "charlie" })]
        [InlineData(4, 0, new[] { "echo" })]
        public void Page_query_sorts_then_skips_and_takes_and_counts_all_rows(int skip, int take, string[] expected)
        {
            var factory = new EntityQueryFactory<Row>(null);
            var (query, total) = factory.GetEntityPageQueryWithTotalCount(Rows(), new PageRequest("name", false, skip, take));

            Assert.Equal(expected, query.Select(r => r.Name).ToArray());
            Assert.Equal(5, total);
        }

        [Fact]
        public void A_page_without_a_sort_column_is_ordered_by_ID_before_the_skip()
        {
            // Rows arrive as 5,4,3,2,1; the expected 2,3 only follows if ID order is restored
            // before one row is skipped.
            var (query, _) = new EntityQueryFactory<Row>(null).GetEntityPageQueryWithTotalCount(Rows().Reverse(), new PageRequest(null, false, 1, 2));

            Assert.Equal(new[] { 2, 3 }, query.Select(r => r.ID).ToArray());
        }

        /// <summary>
        /// Sorting the reversed rows by Name gives 2,4,3,1,5, so skip 1 and take 2 yield 4,3; an
        /// unknown column sorts by ID instead, yielding 2,3.
        /// </summary>
        [Theory]
        [InlineData("Name", new[] { 4, 3 })]
        [InlineData("NoSuchColumn", new[] { 2, 3 })]
        public void Safe_paging_falls_back_to_the_default_sort_column(string sortColumn, int[] expectedIds)
        {
            var page = Rows().Reverse().ApplyPageRequestSafely(new PageRequest(sortColumn, false, 1, 2), "ID");
            Assert.Equal(expectedIds, page.Select(r => r.ID).ToArray());
        }

        [Fact]
        public void Like_filter_on_the_request_narrows_before_counting()
        {
            var factory = new EntityQueryFactory<Row>(null);
            // "a" matches delta, alpha, charlie and bravo but not echo; by ID descending that is
            // 4,3,2,1, and the total counts those four matches, not all five rows.
            var (query, total) = factory.GetEntityPageQueryWithTotalCount(Rows(), new NameRequest { Name = "a", SortColumn = "ID", SortDescending = true });

            Assert.Equal(new[] { "bravo", "charlie", "alpha", "delta" }, query.Select(r => r.Name).ToArray());
            Assert.Equal(4, total);
        }

        [Fact]
        public void Grid_response_pages_the_table_and_sums_every_row()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Amount", typeof(decimal));
            for (var i = 1; i <= 4; i++) table.Rows.Add(i, i * 10m);

            // Amounts 10 to 40 sorted descending put the rows in order 4,3,2,1, so skip 1 and take
            // 2 give IDs 3 and 2; the sum row totals all four rows (100) whatever the page, and
            // leaves the excluded ID column null.
            var response = GridResponse.FromDataTable(table, new GridRequest { SortColumn = "Amount", SortDescending = true, Skip = 1, Take = 2 }, 0,
                new GridResponse.GridResponseDataTableOptions { AddSumHeaderRow = true, ColumnsToNotTally = new List<string> { "ID" } });

            Assert.Equal(new object[] { 3, 2 }, response.Rows.Select(r => r[0]));
            Assert.Equal(4, response.TotalRows);
            Assert.Equal(new object[] { null, 100m }, response.SumHeaderRow);
            // With no request, the count passed in, 7, is what TotalRows reports.
            Assert.Equal(7, GridResponse.FromDataTable(table, null, 7).TotalRows);
        }

        [Fact]
        public void Collapsing_merges_same_grouping_and_unwraps_single_filters()
        {
            var equals = new Filter { Column = "ID", Type = Filter.Types.Equals, Value1 = 1 };
            var inner = new Filter { Column = "Name", Type = Filter.Types.Like, Value1 = "a" };
            var filter = new Filter
            {
                Grouping = "And",
                GroupedFilters = new List<Filter>
                {
                    equals,
                    new Filter { Grouping = "And", GroupedFilters = new List<Filter> { new Filter { Grouping = "Or", GroupedFilters = new List<Filter> { inner } } } },
                }
            };

            // The Or group that holds one filter unwraps to that filter, and the nested And merges
            // into the outer And, leaving the two leaf filters side by side.
            filter.CollapseGroupedFilters();

            Assert.Equal(new[] { "ID", "Name" }, filter.GroupedFilters.Select(f => f.Column));

            var single = new Filter { Grouping = "Or", GroupedFilters = new List<Filter> { equals } };
            single.CollapseGroupedFilters();
            Assert.Equal("ID", single.Column);
            Assert.Null(single.GroupedFilters);
        }
    }
}
