/*
 * Exercises three finance helpers: the command handler that inserts placeholder columns for
 * derived financial columns, the DataTable merge that sums rows from another table into a target,
 * and the account entity lookup. The lookup's SQL text is caught by a recording query handler
 * instead of being run, so the test can check its join and filter.
 */
using System.Data;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing;
using Dorlavex.QueryModels;
using Shared.CQS;
using Xunit;
using FinanceTables = Dorlavex.Query.Finance.QueryProcessing.Utilities;

namespace Dorlavex.Tests.Query
{
    public class FinanceQueryTests
    {
        [Fact]
        public void VarianceSlotsFollowAGroupWithActualAndForecast()
        {
            var actual = new QueryXml.Column { Group = "G", IsCurrentActual = true };
            var forecast = new QueryXml.Column { Group = "G", IsForecast = true };
            var budget = new QueryXml.Column { Group = "G" };
            var queryXml = new QueryXml { Columns = { actual, forecast, budget } };
            // Variance is asked for only through this view flag; the group G has one
            // current-actual column and one forecast column besides the plain budget column.
            queryXml.View.IncludeVariance = true;

            new AddPlaceholdersForDerivedFinancialColumns().Handle(new AddPlaceholdersForDerivedFinancialColumnsCommand { queryXml = queryXml });

            // Two extra entries are expected right after the group's last column, each comparing
            // equal to budget, so the placeholders follow the whole group rather than the actual
            // or forecast column.
            Assert.Equal(new[] { actual, forecast, budget, budget, budget }, queryXml.Columns);
        }

        [Fact]
        public void RowsWithANewKeyAreSummedIntoTheImportedCopy()
        {
            var target = NewTable();
            var other = NewTable();
            other.Rows.Add("A", 1d);
            other.Rows.Add("A", 2d);

            // Both rows in other share the key "A", which target lacks, so the merge is expected
            // to leave one row in target whose Value is 1 + 2 = 3.
            FinanceTables.MergeDataTables(target, new[] { "Code" }, new[] { "Value" }, other);

            Assert.Equal(3d, target.AsEnumerable().Single().Field<double>("Value"));
            // The source row must keep its own value of 1, so the summing has to happen on the
            // copy imported into target, not on the row in other.
            Assert.Equal(1d, other.Rows[0].Field<double>("Value"));
        }

        [Fact]
        public void AccountLookupUsesTheAccountTableAlias()
        {
            var metadata = new DatabaseMetadata { DatabaseName = "Cube1" };
            metadata.Dimensions.Add(new Dimension { ID = 4, Name = "Account" });
            // Dimension 7 names Account as its parent, and the expected SQL joins the account
            // alias e4 (from ID 4) to e7 through the column Grp_7.
            metadata.Dimensions.Add(new Dimension { ID = 7, Name = "Group", Parent = "Account" });
            var runner = new RecordingRunner();

            EntityUtilities.GetAccountEntityInfo(runner, metadata, new[] { "100" });

            Assert.Contains("ON e4.Grp_7 = e7.ID", runner.Sql);
            Assert.Contains("WHERE e4.LinkField in ('100')", runner.Sql);
        }

        /// <summary>
        /// Builds an empty table with a string key column Code and a double column Value, the two
        /// names the merge test passes as key and value columns.
        /// </summary>
        private static DataTable NewTable()
        {
            var table = new DataTable();
            table.Columns.Add("Code", typeof(string));
            table.Columns.Add("Value", typeof(double));
            return table;
        }

        /// <summary>
        /// Implements the query handler interface by keeping the SQL text of the last query it
        /// receives and answering with an empty table that has only a LinkField column.
        /// </summary>
        private class RecordingRunner : IQueryHandler<QuerySqlRunnerQuery, DataTable>
        {
            public string Sql { get; private set; }

            public DataTable Handle(QuerySqlRunnerQuery query)
            {
                Sql = query.Sql;
                var table = new DataTable();
                table.Columns.Add("LinkField", typeof(string));
                return table;
            }
        }
    }
}
