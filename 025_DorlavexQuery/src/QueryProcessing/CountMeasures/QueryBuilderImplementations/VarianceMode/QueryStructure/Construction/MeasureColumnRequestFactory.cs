/*
 * Turns one query measure or count measure, plus one period range, into the request object used by
 * the column factories. The variance builder calls these helpers twice per measure, once for each
 * period range. The supplied title function picks the group the column belongs to. Both kinds of
 * request receive the shared scalar collection, so scalars gathered here reach the final result.
 */
using System;

using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.VarianceMode.QueryStructure;
using Dorlavex.QueryModels;


namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.VarianceMode.QueryStructure.Construction
{
	internal static class MeasureColumnRequestFactory
	{
		/// <summary>
		/// The measure is resolved by name, and its formatting is looked up by the database
		/// measure's name. The placeholder replacer is bound to the given range, so the same
		/// measure expands differently for the current and previous periods.
		/// </summary>
		public static MeasureColumnRequest CreateMeasureColumn(QueryXml.Measure queryMeasure, ConstructVarianceScalarAndMeasureColumns.ConstructVarianceScalarsAndMeasureColumnsQuery query, ScalarCollection scalars, PeriodStartAndEnd period, Func<string, string> getTitle)
		{
			var databaseMeasure = query.MetadataLookup.GetMeasure(queryMeasure.Name);
			var measureFormatting = query.MeasureFormattingProvider.FindForUserDatabaseOrDefault(databaseMeasure.Name);
			// The database scalars available for expression replacement are fetched on each call,
			// not cached.
			var measureScalars = GetDatabaseScalarsForExpressionReplacement.ForMetadataLookup(query.MetadataLookup);
			var placeholderReplacer = new ReplacePeriodBasedPlaceholders(period);

			return new MeasureColumnRequest
			{
				Title = getTitle(databaseMeasure.Name),
				DatabaseMeasure = databaseMeasure,
				DatabaseScalarMeasures = measureScalars,
				RequiredScalars = scalars,
				Format = measureFormatting,
				LookupHelper = query.MetadataLookup,
				StreamId = query.StreamID,
				ReplacePlaceholders = placeholderReplacer,
				Period = period,
			};
		}

		/// <summary>
		/// The count measure's name is resolved as a dimension ID. Its base title is "Count
		/// (name)", which getTitle then wraps. Unlike ordinary measures, this request sets no
		/// format, lookup helper or placeholder replacer.
		/// </summary>
		public static CountMeasureColumnRequest CreateCountMeasureColumn(CountMeasure queryCountMeasure, ConstructVarianceScalarAndMeasureColumns.ConstructVarianceScalarsAndMeasureColumnsQuery query, ScalarCollection scalars, PeriodStartAndEnd period, Func<string, string> getTitle)
		{
			var dimensionId = query.MetadataLookup.GetDimensionId(queryCountMeasure.Name);
			var countMeasure = $"Count ({queryCountMeasure.Name})";

			return new CountMeasureColumnRequest
			{
				StreamId = query.StreamID,
				DimensionId = dimensionId,
				Period = period,
				RequiredScalars = scalars,
				Title = getTitle(countMeasure),
			};
		}
	}
}
