/*
 * For each ordinary measure, and then for each count measure, builds four columns in a fixed
 * order: current, previous, variance and percent variance. Every column request shares one
 * ScalarCollection, so scalars gathered for any measure end up in the single result. Ordinary
 * measures get variance expressions derived from the current column's base expression and its
 * referenced scalars, and VarianceScalars links all four columns. Count measures get variance
 * expressions written against the names Current and Previous, and each name is bound to the
 * matching column. For example, measures [A] and count measures [B] give eight columns: A's four,
 * then B's four.
 */
using System.Collections.Generic;

using Dorlavex.Query.Extensions;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.ColumnGroups;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;

using Dorlavex.QueryModels;


namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.VarianceMode.QueryStructure
{
	internal class ConstructVarianceScalarAndMeasureColumns
	{
		/// <summary>
		/// Placeholder names used inside the count-measure variance expressions, and bound to
		/// columns by CountMeasureScalars.
		/// </summary>
		private const string CURRENT = "Current";
		private const string PREVIOUS = "Previous";
		/// <summary>
		/// Percent-variance columns always use this format, overriding the measure's own format.
		/// </summary>
		private const string PERCENT_FORMAT = "0.00%";
		/// <summary>
		/// Prefix for count-measure titles, as in "Count (Orders)".
		/// </summary>
		private const string COUNT = "Count";

		/// <summary>
		/// Carries the inputs for one call to Handle. Both period ranges are needed because every
		/// measure is expanded once for each range.
		/// </summary>
		internal class ConstructVarianceScalarsAndMeasureColumnsQuery
		{
			internal IList<CountMeasure> CountMeasures { get; set; }
			internal int DimensionID { get; set; }
			internal MetadataLookupHelper MetadataLookup { get; set; }
			internal IList<QueryXml.Measure> Measures { get; set; }
			internal IMeasureFormattingProvider MeasureFormattingProvider { get; set; }
			internal PeriodStartAndEnd CurrentPeriodStartAndEnd { get; set; }
			internal PeriodStartAndEnd PreviousPeriodStartAndEnd { get; set; }
			internal int PeriodTypeID { get; set; }
			internal int StreamID { get; set; }
		}

		/// <summary>
		/// Returns the columns in the order they were added, together with the scalar collection
		/// shared across every request.
		/// </summary>
		internal class ConstructScalarsAndMeasureColumnsResult
		{
			internal List<MeasureColumn> MeasureColumns { get; set; }
			internal ScalarCollection Scalars { get; set; }
		}

		internal ConstructScalarsAndMeasureColumnsResult Handle(ConstructVarianceScalarsAndMeasureColumnsQuery query)
		{
			var measureColumns = new List<MeasureColumn>();
			// One collection is shared by all requests so that scalars accumulate across every
			// measure. Empty measure lists give an empty column list and an empty collection.
			var scalars = new ScalarCollection();

			foreach (var queryMeasure in query.Measures)
			{
				// The same measure is built twice, differing only in period range and title
				// function, which places the column in the current or previous group.
				var currentMeasureCreationRequest = Construction.MeasureColumnRequestFactory.CreateMeasureColumn(queryMeasure, query, scalars, query.CurrentPeriodStartAndEnd, CurrentGroup.ForTitle);
				var currentMeasureColumn = MeasureColumnFactory.Create(currentMeasureCreationRequest);
				var previousMeasureCreationRequest = Construction.MeasureColumnRequestFactory.CreateMeasureColumn(queryMeasure, query, scalars, query.PreviousPeriodStartAndEnd, PreviousGroup.ForTitle);
				var previousMeasureColumn = MeasureColumnFactory.Create(previousMeasureCreationRequest);

				var varianceGroupTitle = VarianceGroup.ForTitle(queryMeasure.Name);
				// The variance expression is derived only from the current column's expression and
				// scalars.
				var varianceBaseExpression = VarianceBaseExpressionFactory.CreateVarianceBaseExpressionForCalculatedMeasures(currentMeasureColumn.BaseExpression, currentMeasureColumn.ReferencedScalars);
				// The variance column reuses the current column's measure ID and format.
				var varianceMeasureColumn = MeasureColumn.NewMeasureColumn(varianceGroupTitle, currentMeasureColumn.MeasureID, varianceBaseExpression, currentMeasureColumn.Format);

				var percentVarianceGroupTitle = PercentageVarianceGroup.ForTitle(queryMeasure.Name);
				var percentVarianceBaseExpression = VarianceBaseExpressionFactory.CreatePercentVarianceBaseExpressionForCalculatedMeasures(currentMeasureColumn.BaseExpression, currentMeasureColumn.ReferencedScalars);
				var percentVarianceMeasureColumn = MeasureColumn.NewMeasureColumn(percentVarianceGroupTitle, currentMeasureColumn.MeasureID, percentVarianceBaseExpression, PERCENT_FORMAT);

				// Called once all four columns exist, since it links scalars across the current,
				// previous, variance and percent columns.
				VarianceScalars.CreateAndAddScalars(currentMeasureColumn, previousMeasureColumn, varianceMeasureColumn, percentVarianceMeasureColumn);

				// This order sets the output column order for each measure.
				measureColumns.Add(currentMeasureColumn);
				measureColumns.Add(previousMeasureColumn);
				measureColumns.Add(varianceMeasureColumn);
				measureColumns.Add(percentVarianceMeasureColumn);
			}

			foreach (var queryCountMeasure in query.CountMeasures)
			{
				var currentMeasureCreationRequest = Construction.MeasureColumnRequestFactory.CreateCountMeasureColumn(queryCountMeasure, query, scalars, query.CurrentPeriodStartAndEnd, CurrentGroup.ForTitle);
				var currentMeasureColumn = CountMeasureColumnFactory.Create(currentMeasureCreationRequest);
				var previousMeasureCreationRequest = Construction.MeasureColumnRequestFactory.CreateCountMeasureColumn(queryCountMeasure, query, scalars, query.PreviousPeriodStartAndEnd, PreviousGroup.ForTitle);
				var previousMeasureColumn = CountMeasureColumnFactory.Create(previousMeasureCreationRequest);

				// For a count measure named Orders, "Count (Orders)" is passed to
				// VarianceGroup.ForTitle. This matches the base title built by
				// MeasureColumnRequestFactory.CreateCountMeasureColumn.
				var varianceGroupTitle = VarianceGroup.ForTitle($"{COUNT} ({queryCountMeasure.Name})");
				// Unlike ordinary measures, the expression refers to the names Current and
				// Previous, and the following calls bind those names to real columns.
				var varianceBaseExpression = VarianceBaseExpressionFactory.CreateVarianceBaseExpression(CURRENT, PREVIOUS);
				var varianceMeasureColumn = MeasureColumn.NewMeasureColumn(varianceGroupTitle, currentMeasureColumn.MeasureID, varianceBaseExpression, currentMeasureColumn.Format);

				// Each derived column needs its own bindings for both names, so these calls are
				// repeated for the percent column.
				CountMeasureScalars.CreateAndAddCountMeasureScalar(varianceMeasureColumn, currentMeasureColumn, CURRENT);
				CountMeasureScalars.CreateAndAddCountMeasureScalar(varianceMeasureColumn, previousMeasureColumn, PREVIOUS);

				var percentVarianceGroupTitle = PercentageVarianceGroup.ForTitle($"{COUNT} ({queryCountMeasure.Name})");
				var percentVarianceBaseExpression = VarianceBaseExpressionFactory.CreatePercentVarianceBaseExpression(CURRENT, PREVIOUS);
				// The percent column also reuses the current column's measure ID but takes the
				// fixed percent format.
				var percentVarianceMeasureColumn = MeasureColumn.NewMeasureColumn(percentVarianceGroupTitle, currentMeasureColumn.MeasureID, percentVarianceBaseExpression, PERCENT_FORMAT);

				CountMeasureScalars.CreateAndAddCountMeasureScalar(percentVarianceMeasureColumn, currentMeasureColumn, CURRENT);
				CountMeasureScalars.CreateAndAddCountMeasureScalar(percentVarianceMeasureColumn, previousMeasureColumn, PREVIOUS);

				measureColumns.Add(currentMeasureColumn);
				measureColumns.Add(previousMeasureColumn);
				measureColumns.Add(varianceMeasureColumn);
				measureColumns.Add(percentVarianceMeasureColumn);
			}

			return new ConstructScalarsAndMeasureColumnsResult()
			{
				MeasureColumns = measureColumns,
				Scalars = scalars,
			};
		}
	}
}
