/*
 * Input for GetRequiredDimensions: the query to inspect and an optional restriction whose split
 * criteria add dimensions.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    internal class GetRequiredDimensionsQuery : IQuery<ISet<string>>
    {
        public QueryXml Query { get; set; }
        public RestrictionXml Restriction { get; set; }
    }
}
