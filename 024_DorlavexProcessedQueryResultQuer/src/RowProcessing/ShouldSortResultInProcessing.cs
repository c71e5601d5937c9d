using Dorlavex.Query.QueryProcessing.CountMeasures;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing
{
    /// <summary>
    /// Decides whether the level tables are sorted here, during processing, rather than by the
    /// database query.
    /// </summary>
    internal static class ShouldSortResultInProcessing
    {
        // User has specified that the measures should be counted instead of summed.
        // We need to order by the first level in this case.
        // 'Count*' Measures dont support postSortOrders. If all measures are Count* we can group and order in the main query.
        internal static bool ForQuery(QueryXml query)
        {
            // Queries with levels and trial balances are always sorted during processing.
            if (query.HasLevels() || query.IsTrialBalance())
            {
                return true;
            }

            if (CanRunCountMeasuresQuery.CanRun(query))
            {
                return true;
            }

            return false;
        }
    }
}
