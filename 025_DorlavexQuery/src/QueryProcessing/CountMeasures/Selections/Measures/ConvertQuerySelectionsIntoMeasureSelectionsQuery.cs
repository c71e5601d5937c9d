/*
 * Carries the parsed query and the QuerySelections that the crawler changes in place.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    internal class ConvertQuerySelectionsIntoMeasureSelectionsQuery
    {
        internal QuerySelections QuerySelections { get; set; }

        internal QueryXml Query { get; set; }
    }
}
