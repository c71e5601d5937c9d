using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.QueryModels;
using Xunit;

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
    }
}
