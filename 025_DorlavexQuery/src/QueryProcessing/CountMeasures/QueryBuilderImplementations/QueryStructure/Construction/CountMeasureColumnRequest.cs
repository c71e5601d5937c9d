/*
 * Carries the inputs for CountMeasureColumnFactory.Create. RequiredScalars is the collection
 * shared across all columns of a query, and the factory adds to it.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction
{
	internal class CountMeasureColumnRequest
	{
		internal int StreamId { get; set; }

		internal string Title { get; set; }

		internal int DimensionId { get; set; }

		internal ScalarCollection RequiredScalars { get; set; }

		internal PeriodStartAndEnd Period { get; set; }
	}
}
