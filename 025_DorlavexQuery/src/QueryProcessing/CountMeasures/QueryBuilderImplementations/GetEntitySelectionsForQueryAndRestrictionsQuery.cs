/*
 * Input for GetEntitySelectionsForQueryAndRestrictions: the query whose selections are read and
 * the normalized restriction that adds further selections.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    internal class GetEntitySelectionsForQueryAndRestrictionsQuery : IQuery<EntitySelections>
    {
        public QueryXml Query { get; set; }
        public NormalizedRestriction Restriction { get; set; }
    }
}
