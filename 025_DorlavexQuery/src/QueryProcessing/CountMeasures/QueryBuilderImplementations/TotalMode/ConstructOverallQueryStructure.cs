/*
 * Builds the OverallQueryStructure for a total-mode query. It resolves the view's dimension by
 * name and records its ID. It builds one query period from the period type and the start and end
 * dates. Three handlers then fill in the property columns, the scalars with the measure columns,
 * and the required entity selections. The same PeriodStartAndEnd, stream and period type go to
 * both the measure-column step and the selection step, so both work over one date range.
 */
using Dorlavex.Query.Extensions;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Shared.CQS;


namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.TotalMode
{
	internal class ConstructOverallQueryStructure : IQueryHandler<ConstructOverallQueryStructureQuery, OverallQueryStructure>
	{
		public OverallQueryStructure Handle(ConstructOverallQueryStructureQuery query)
		{
			var queryStructure = new OverallQueryStructure();
			var metadataLookup = query.MetadataLookupHelper;

			// The dimension is resolved from the view's dimension name, and the ID stored on the
			// structure comes from the returned metadata object rather than from the request's own
			// DimensionID.
			var dimension = metadataLookup.GetDimension(query.Query.View.Dimension);
			queryStructure.DimensionID = dimension.ID;
			// The period type is set first, then the start and end interval is added to the
			// OverallQueryPeriod.
			queryStructure.OverallQueryPeriod = OverallQueryPeriod.WithPeriodType(query.PeriodTypeID).AddPeriodInterval(query.PeriodStartAndEnd);

			// Only the properties of the view's current dimension become property columns; the
			// resolved dimension object is passed in alongside them.
			queryStructure.PropertyColumns = new ConstructPropertyColumns().Handle(new ConstructPropertyColumnsCommand
			{
				Dimension = dimension,
				Metadata = metadataLookup,
				Properties = query.Query.View.GetPropertyListForCurrentDimension().Properties,
			});

			// Measures and count measures are handled in one call because they share one scalar
			// collection; the result carries both the columns and the scalars they reference.
			var scalarsAndMeasureColumns = new QueryStructure.ConstructTotalScalarAndMeasureColumns().Handle(new QueryStructure.ConstructTotalScalarAndMeasureColumns.ConstructTotalScalarsAndMeasureColumnsQuery
			{
				CountMeasures = query.Query.View.CountMeasures,
				DimensionID = dimension.ID,
				Measures = query.Query.View.Measures,
				MetadataLookup = metadataLookup,
				PeriodStartAndEnd = query.PeriodStartAndEnd,
				StreamID = query.StreamID,
				PeriodTypeID = query.PeriodTypeID,
				MeasureFormattingProvider = query.MeasureFormattingProvider,
			});

			queryStructure.MeasureColumns = scalarsAndMeasureColumns.MeasureColumns;
			queryStructure.RequiredScalars = scalarsAndMeasureColumns.Scalars;

			// Only this step gets the database connection, restrictions and quoted database name,
			// which it needs to work out which entity selections the query requires.
			queryStructure.RequiredSelections = new Selections.GenerateRequiredEntitySelectionsForQuerySelections().Handle(new Selections.GenerateRequiredEntitySelectionsForQuerySelectionsQuery()
			{
				DatabaseMetadata = query.MetadataLookupHelper.DatabaseMetadata,
				DBConnection = query.DBConnection,
				PeriodStartAndEnd = query.PeriodStartAndEnd,
				PeriodTypeID = query.PeriodTypeID,
				Query = query.Query,
				StreamID = query.StreamID,
				Restrictions = query.Restrictions,
				DatabaseName = new QueryBuilder.Fragments.QuotedIdentifier(query.MetadataLookupHelper.DatabaseMetadata.DatabaseName),
				QueryFlags = query.QueryFlags,
			});

			// Flags are copied onto the structure as well as passed to the selection step, so the
			// later SQL builders can read them from the structure alone.
			queryStructure.QueryFlags = query.QueryFlags;

			return queryStructure;
		}
	}
}
