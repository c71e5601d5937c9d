/*
 * Carries the crawler's input: the query to walk and the QuerySelections the populaters fill.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased
{
    internal class QuerySelectionCrawlerCommand
    {
        public QuerySelections QuerySelections { get; set; }

        public QueryXml Query { get; set; }
    }
}
