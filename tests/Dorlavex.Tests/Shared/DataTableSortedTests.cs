/*
 * Checks the Sorted extension, which returns a DataTable's rows ordered by one column's typed
 * values and leaves the table itself in its original order.
 */
using System;
using System.Data;
using System.Linq;
using Shared.Extensions;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class DataTableSortedTests
    {
        [Theory]
        [InlineData(false, new[] { "", "2", "10" })]
        [InlineData(true, new[] { "10", "2", "" })]
        public void Rows_come_ordered_by_the_columns_values_as_its_type(bool descending, string[] expected)
        {
            var table = new DataTable();
            table.Columns.Add("Amount [x]", typeof(int));
            table.Rows.Add(10);
            table.Rows.Add(DBNull.Value);
            table.Rows.Add(2);

            var sorted = table.Sorted(0, descending).Select(r => r[0].ToString()).ToArray();

            Assert.Equal(expected, sorted);
            // The source table keeps its original row order.
            Assert.Equal(10, table.Rows[0][0]);
        }
    }
}
