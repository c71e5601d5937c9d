/*
 * Turns a query period's required intervals into the period indexes they cover. The HashSet keeps
 * each index once when intervals overlap, and a period with no intervals yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;

internal static class GetRequiredPeriodIndexesInOverallQueryPeriod
{
    public static IEnumerable<int> Get(OverallQueryPeriod queryPeriod)
    {
        if(queryPeriod.RequiredPeriodIntervals.Count == 0){
            return new List<int>();
        }
        return new HashSet<int>( queryPeriod.RequiredPeriodIntervals
             .SelectMany(periodInterval => ExpandStartAndEndIntoCommaSeparatedRangeString.GetNumbersInRange(periodInterval.Start.Id,periodInterval.End.Id)));
    }
}
