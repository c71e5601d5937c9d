using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query
{
    /// <summary>
    /// Creates the queries of a period summary view: each reads the one period's index.
    /// </summary>
    internal class SummarisationQueryFactory : IFactSourceQueryFactory
    {
        public SummarisationQueryFactory(SummaryPeriodType periodType)
        {
            PeriodType = periodType;
        }

        private SummaryPeriodType PeriodType { get; }

        public IFactSourceQuery Create(IFactSource factSource) => new FactSourceQuery(factSource, new[] { PeriodType });
    }
}
