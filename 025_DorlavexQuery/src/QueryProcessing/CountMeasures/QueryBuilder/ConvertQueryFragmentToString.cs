/*
 * Renders a query fragment tree to SQL text: a new QueryShardCollector visits the fragment, and
 * the text it gathered is returned.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder
{
    internal static class ConvertQueryFragmentToString
    {
        public static string ForQueryFragment(
         this IQueryFragment queryFragment)
        {
            var queryStringCollector = new QueryShardCollector();
            queryFragment.Accept(queryStringCollector);

            return queryStringCollector.GetQuery();
        }
    }
}
