/*
 * Builds a count column for one dimension over a period range. A count scalar made from the
 * stream, start ID, end ID and dimension is added to the shared collection unless it is already
 * there. The column references that scalar under the key "Count", which is the same text as its
 * base expression.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction
{
	internal static class CountMeasureColumnFactory
	{
		public static MeasureColumn Create(CountMeasureColumnRequest request)
		{
			var scalar = Scalar.NewCountScalar(request.StreamId, request.Period.Start.Id, request.Period.End.Id, request.DimensionId);

			request.RequiredScalars.AddScalarIfNotPresent(scalar);

			var column = MeasureColumn.NewCountColumn(request.Title, request.DimensionId, "Count");

			column.ReferencedScalars.Add("Count", scalar);

			return column;
		}
	}
}
