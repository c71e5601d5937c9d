/*
 * Returns the latest end date among the period's required intervals. An empty interval list makes
 * Max on the LocalDate values throw InvalidOperationException.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using NodaTime;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.MonthToDate
{
    internal static class GetEndMomentForOverallQueryPeriod
    {
        public static LocalDate ForPeriod(OverallQueryPeriod period)
        {
            return period.RequiredPeriodIntervals
                .Select(interval =>
                {
                    return interval.End.Moment;
                })
                .Max();
        }
    }
}
