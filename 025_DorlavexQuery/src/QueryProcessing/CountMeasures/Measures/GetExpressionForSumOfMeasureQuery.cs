/*
 * Request naming the measure whose aggregate expression GetExpressionForSumOfMeasure should build.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Measures
{
    internal class GetExpressionForSumOfMeasureQuery : IQuery<IQueryFragment>
    {
        public string MeasureName { get; set; }
    }
}
