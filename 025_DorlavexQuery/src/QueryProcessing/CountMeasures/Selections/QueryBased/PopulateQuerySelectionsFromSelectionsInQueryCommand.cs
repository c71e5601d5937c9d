/*
 * Carries the parsed query to crawl and the QuerySelections that the entity populater writes into.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased
{
    internal class PopulateQuerySelectionsFromSelectionsInQueryCommand
    {
        public QueryXml Query { get; set; }

        public QuerySelections QuerySelections { get; set; }
    }
}
