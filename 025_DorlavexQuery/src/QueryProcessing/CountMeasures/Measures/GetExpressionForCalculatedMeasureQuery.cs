/*
 * Request carrying the calculated measure whose formula GetExpressionForCalculatedMeasure turns
 * into a SQL fragment.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Measures
{
    internal class GetExpressionForCalculatedMeasureQuery : IQuery<IQueryFragment>
    {
        public Measure Measure { get; set; }
    }
}
