/*
 * Assembles the OverallQueryStructure for a period-mode query from the query XML, the database
 * metadata and the defined period. The dimension and stream named in the view are resolved through
 * MetadataLookupHelper. The current period range is computed once and used both for the
 * structure's overall period and for every measure column. Property columns, measure columns with
 * their scalars, and the required entity selections are then filled in one after another, and the
 * query flags are copied across.
 */
using System;

using Dorlavex.Database.Metadata;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.Sql.Connection;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.PeriodMode.QueryStructure
{
	internal class ConstructQueryStructure
	{
		public ConstructQueryStructure(IWrappedDBConnection dBConnection)
		{
			this.DBConnection = dBConnection;
		}

		private IWrappedDBConnection DBConnection { get; }

		public OverallQueryStructure Handle(ConstructQueryStructureQuery query)
		{
			var metadata = new MetadataLookupHelper(query.Metadata);

			Dimension dimension = metadata.GetDimension(query.QueryXml.View.Dimension);

			var overallQueryStructure = new OverallQueryStructure
			{
				DimensionID = dimension.ID,
				StreamID = metadata.GetStreamId(query.QueryXml.View.Stream),
				Restriction = query.Restriction,
			};

			// Computed once here and reused below, so the overall query period and the measure
			// columns are built from the same start and end.
			var currentPeriodStartAndEnd = new DetermineCurrentPeriodStartAndEnd()
				.Handle(new DeterminePeriodStartAndEndQuery
				{
					QueryPeriod = query.DefinedPeriod,
					CurrentDate = query.CurrentDate,
					DatabasePeriodTypes = query.Metadata.PeriodTypes,
				});

			// The overall period carries the defined period's type ID and a single interval, the
			// current one.
			overallQueryStructure.OverallQueryPeriod =
				OverallQueryPeriod
					.WithPeriodType(query.DefinedPeriod.PeriodTypeID)
					.AddPeriodInterval(currentPeriodStartAndEnd);

			overallQueryStructure.PropertyColumns = new ConstructPropertyColumns()
				.Handle(new ConstructPropertyColumnsCommand
				{
					Dimension = dimension,
					Metadata = metadata,
					Properties = query.QueryXml.View.GetPropertyListForCurrentDimension().Properties,
				});

			// The stream ID is looked up again here with the same stream name used for the
			// structure above.
			ConstructScalarsAndMeasureColumnsResult scalarsAndMeasureColumnsResult = new ConstructScalarsAndMeasureColumns()
				.Handle(new ConstructScalarsAndMeasureColumnsQuery
				{
					DimensionID = dimension.ID,
					CountMeasures = query.QueryXml.View.CountMeasures,
					Measures = query.QueryXml.View.Measures,
					PeriodStartAndEnd = currentPeriodStartAndEnd,
					MetadataLookup = metadata,
					PeriodTypeID = query.DefinedPeriod.PeriodTypeID,
					ReversedPeriod = query.DefinedPeriod.IsReversed,
					StreamID = metadata.GetStreamId(query.QueryXml.View.Stream),
					MeasureFormattingProvider = query.MeasureFormattingProvider,
				});

			// Scalars and measure columns come from one call, because each column records the
			// scalars it references in the shared collection.
			overallQueryStructure.RequiredScalars = scalarsAndMeasureColumnsResult.Scalars;
			overallQueryStructure.MeasureColumns = scalarsAndMeasureColumnsResult.MeasureColumns;

			overallQueryStructure.RequiredSelections = new ConstructRequiredPropertySelections(this.DBConnection)
				.Handle(new ConstructRequiredPropertyCommand
				{
					Metadata = metadata,
					Query = query.QueryXml,
					Restrictions = query.Restriction,
				});

			overallQueryStructure.QueryFlags = query.QueryFlags;

			return overallQueryStructure;
		}
	}

	/// <summary>
	/// Carries the inputs for ConstructQueryStructure.Handle; each of its members is read there.
	/// </summary>
	internal class ConstructQueryStructureQuery
	{
		internal NormalizedRestriction Restriction { get; set; }

		internal IDefinedPeriod DefinedPeriod { get; set; }

		internal QueryXml QueryXml { get; set; }

		internal DatabaseMetadata Metadata { get; set; }

		internal DateTime CurrentDate { get; set; }

		internal IMeasureFormattingProvider MeasureFormattingProvider { get; set; }

		internal IQueryFlags QueryFlags { get; set; }
	}
}
