/*
 * Input to CountMeasuresQueryRunner: the query, plus the built SQL fragments and formatting to
 * run.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.QueryModels;
using Shared.CQS;
namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	internal class CountMeasuresQueryRunnerCommand : IQuery<CountMeasureQueryResult>
	{
		public QueryXml Query { get; set; }

		public IQueryBuilderResult QueryBuilderResult { get; set; }
	}
}
