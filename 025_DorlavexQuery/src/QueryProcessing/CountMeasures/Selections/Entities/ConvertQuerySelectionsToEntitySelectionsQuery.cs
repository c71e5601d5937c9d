/*
 * Carries the query selections whose current dimension selections are converted into entity IDs.
 */
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities
{
    internal class ConvertQuerySelectionsToEntitySelectionsQuery : IQuery<EntitySelections>
    {
        public QuerySelections QuerySelections { get; set; }
    }
}
