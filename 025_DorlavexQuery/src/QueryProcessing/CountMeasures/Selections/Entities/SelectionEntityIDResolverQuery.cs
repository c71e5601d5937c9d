/*
 * Names the single dimension selection whose matching entity IDs are resolved.
 */
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities
{
    internal class SelectionEntityIDResolverQuery : IQuery<System.Collections.Generic.ISet<int>>
    {
        public DimensionSelection DimensionSelection { get; set; }
    }
}
