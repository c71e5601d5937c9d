/*
 * Builds a period-variance bar-chart query in code, writes it to an XML string and parses it back
 * with FromXml. The test expects DoesIncomingQueryMatchOriginalQuery to treat the parsed query as
 * matching the built one.
 */
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.MasterContexts
{
    public class QueryXmlHelpersTests
    {
        [Fact]
        public void A_saved_period_variance_chart_matches_the_same_query_coming_back()
        {
            QueryXml saved = new QueryXmlBuilder()
                .WithMode("PeriodVariance")
                .WithDimension("Customer")
                .WithStream("Actual")
                .WithMeasures("Sales")
                .WithVarianceStreams("Budget")
                .AsBarChart();
            var incoming = QueryXml.FromXml(saved.ToString());

            Assert.True(new Dorlavex.Master.Contexts.QueryXmlHelpers().DoesIncomingQueryMatchOriginalQuery(incoming, saved));
        }
    }
}
