using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query
{
    /// <summary>
    /// Creates unsummarised queries that can read the index of every given period.
    /// </summary>
    internal class SimpleQueryFactory : IFactSourceQueryFactory
    {
        public SimpleQueryFactory(IEnumerable<SummaryPeriodType> periodTypes)
        {
            PeriodTypes = periodTypes.ToList();
        }

        private List<SummaryPeriodType> PeriodTypes { get; }

        public IFactSourceQuery Create(IFactSource factSource) => new FactSourceQuery(factSource, PeriodTypes);
    }
}
