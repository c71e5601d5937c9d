/*
 * Builds the measure columns for a period-mode query and the scalars they need. Total columns come
 * first, one per measure and one per count measure, over the whole period range. Then, for each
 * period index in the range, there is one column per measure and per count measure limited to that
 * single period. All columns share one ScalarCollection, into which each factory adds the scalars
 * it references, and the columns are returned in the order they were added.
 */
using System.Collections.Generic;
using System.Linq;

using Dorlavex.Database.Metadata;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;
using Dorlavex.QueryModels;
using static Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns.MeasureColumn;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.PeriodMode.QueryStructure
{
	internal class ConstructScalarsAndMeasureColumns
	{
		internal ConstructScalarsAndMeasureColumnsResult Handle(ConstructScalarsAndMeasureColumnsQuery query)
		{
			// Measure Columns
			var measureColumns = new List<MeasureColumn>();
			var scalars = new ScalarCollection();
			// Stream details go into column names only when more than one measure or count measure
			// is requested in total. For example, two measures and no count measures give true,
			// and one measure alone gives false. The total count column names do not take this
			// flag.
			bool displayStreamInColumnNames = query.Measures.Count + query.CountMeasures.Count > 1;
			var getDatabaseScalarsForExpressionReplacement = GetDatabaseScalarsForExpressionReplacement.ForMetadataLookup(query.MetadataLookup);
			// Materialized once and shared by every measure column request below.
			var databaseScalarsForExpressionReplacement = getDatabaseScalarsForExpressionReplacement.ToList();

			// Total columns replace period placeholders using the whole range; period columns
			// below get their own replacement for each period.
			var replacePeriodBasedPlaceholders = new ReplacePeriodBasedPlaceholders(query.PeriodStartAndEnd);
			// Add total columns
			foreach (var measure in query.Measures)
			{
				Measure databaseMeasure = query.MetadataLookup.GetMeasure(measure.Name);
				string title = BuilderHelpers.GenerateTotalMeasureColumnName(databaseMeasure.Name, displayStreamInColumnNames);
				var format = query.MeasureFormattingProvider.FindForUserDatabaseOrDefault(databaseMeasure.Name);
				measureColumns.Add(MeasureColumnFactory.Create(new MeasureColumnRequest
				{
					Title = title,
					DatabaseMeasure = databaseMeasure,
					RequiredScalars = scalars,
					DatabaseScalarMeasures = databaseScalarsForExpressionReplacement,
					Format = format,
					LookupHelper = query.MetadataLookup,
					ReplacePlaceholders = replacePeriodBasedPlaceholders,
					StreamId = query.StreamID,
					Period = query.PeriodStartAndEnd,
				}));
			}

			foreach (var countMeasure in query.CountMeasures)
			{
				// The count measure's name is resolved as a dimension, and that dimension ID goes
				// into the count column.
				int databaseDimensionId = query.MetadataLookup.GetDimensionId(countMeasure.Name);
				string title = BuilderHelpers.GenerateTotalCountColumnName(countMeasure.Name);

				this.CreateAndAddCountColumn(query.StreamID, query.PeriodStartAndEnd, databaseDimensionId, scalars, title, measureColumns);
			}

			// Add period based columns
			foreach (var periodIndex in BuilderHelpers.GenerateListOfPeriodIndexes(query.PeriodStartAndEnd.Start.Id, query.PeriodStartAndEnd.End.Id, query.ReversedPeriod))
			{
				// Each index is resolved to a moment of the defined period type and turned into a
				// range whose start and end are that one moment, so the scalars of each period
				// column cover only that period. The index order, and with it the column order,
				// comes from GenerateListOfPeriodIndexes, which also receives the reversed flag.
				var period = query.MetadataLookup.GetMoment(query.PeriodTypeID, periodIndex);
				var periodStartAndEnd = PeriodStartAndEnd.ForSingleMoment(period);
				var periodLevelReplacement = new ReplacePeriodBasedPlaceholders(periodStartAndEnd);
				foreach (var measure in query.Measures)
				{
					Measure databaseMeasure = query.MetadataLookup.GetMeasure(measure.Name);
					string title = BuilderHelpers.GenerateMeasureColumnName(databaseMeasure.Name, displayStreamInColumnNames, period);
					var measureFormat = query.MeasureFormattingProvider.FindForUserDatabaseOrDefault(databaseMeasure.Name);
					measureColumns.Add(MeasureColumnFactory.Create(new MeasureColumnRequest
					{
						Title = title,
						DatabaseMeasure = databaseMeasure,
						RequiredScalars = scalars,
						DatabaseScalarMeasures = databaseScalarsForExpressionReplacement,
						Format = measureFormat,
						LookupHelper = query.MetadataLookup,
						ReplacePlaceholders = periodLevelReplacement,
						StreamId = query.StreamID,
						Period = periodStartAndEnd,
					}));
				}

				foreach (var countMeasure in query.CountMeasures)
				{
					int databaseDimensionId = query.MetadataLookup.GetDimensionId(countMeasure.Name);
					string title = BuilderHelpers.GenerateCountColumnName(countMeasure.Name, displayStreamInColumnNames, period);

					this.CreateAndAddCountColumn(query.StreamID, periodStartAndEnd, databaseDimensionId, scalars, title, measureColumns);
				}
			}

			return new ConstructScalarsAndMeasureColumnsResult
			{
				MeasureColumns = measureColumns,
				Scalars = scalars,
			};
		}

		/// <summary>
		/// Creates a count column through CountMeasureColumnFactory, which also adds its scalar to
		/// the shared collection, then appends the column to the list.
		/// </summary>
		private void CreateAndAddCountColumn(int streamID, PeriodStartAndEnd period, int dimensionID, ScalarCollection scalars, string title, List<MeasureColumn> columns)
		{
			var column = CountMeasureColumnFactory.Create(new CountMeasureColumnRequest
			{
				StreamId = streamID,
				DimensionId = dimensionID,
				RequiredScalars = scalars,
				Period = period,
				Title = title,
			});
			columns.Add(column);
		}
	}

	/// <summary>
	/// Input for ConstructScalarsAndMeasureColumns.Handle. PeriodStartAndEnd is the overall range,
	/// and its start and end IDs bound the per-period loop.
	/// </summary>
	internal class ConstructScalarsAndMeasureColumnsQuery
	{
		internal IList<CountMeasure> CountMeasures { get; set; }

		internal int DimensionID { get; set; }

		internal MetadataLookupHelper MetadataLookup { get; set; }

		internal IList<QueryXml.Measure> Measures { get; set; }

		internal PeriodStartAndEnd PeriodStartAndEnd { get; set; }

		internal int PeriodTypeID { get; set; }

		internal bool ReversedPeriod { get; set; }

		internal int StreamID { get; set; }

		internal IMeasureFormattingProvider MeasureFormattingProvider { get; set; }
	}

	/// <summary>
	/// Scalars holds what the factories added while building MeasureColumns.
	/// </summary>
	internal class ConstructScalarsAndMeasureColumnsResult
	{
		internal List<MeasureColumn> MeasureColumns { get; set; }

		internal ScalarCollection Scalars { get; set; }
	}
}
