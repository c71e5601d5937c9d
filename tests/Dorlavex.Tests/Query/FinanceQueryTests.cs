using System.Data;
using System.Linq;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.QueryModels;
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
            queryXml.View.IncludeVariance = true;

            new AddPlaceholdersForDerivedFinancialColumns().Handle(new AddPlaceholdersForDerivedFinancialColumnsCommand { queryXml = queryXml });

            Assert.Equal(new[] { actual, forecast, budget, budget, budget }, queryXml.Columns);
        }

        [Fact]
        public void RowsWithANewKeyAreSummedIntoTheImportedCopy()
        {
            var target = NewTable();
            var other = NewTable();
            other.Rows.Add("A", 1d);
            other.Rows.Add("A", 2d);

            FinanceTables.MergeDataTables(target, new[] { "Code" }, new[] { "Value" }, other);

            Assert.Equal(3d, target.AsEnumerable().Single().Field<double>("Value"));
            Assert.Equal(1d, other.Rows[0].Field<double>("Value"));
        }

        private static DataTable NewTable()
        {
            var table = new DataTable();
            table.Columns.Add("Code", typeof(string));
            table.Columns.Add("Value", typeof(double));
            return table;
        }
    }
}
