/*
 * Assembles the OverallQueryStructure for variance mode from the query's view, the metadata and
 * two period intervals. It resolves the view dimension once and reuses its ID for the period,
 * property column, measure column and scalar steps. It then fills the required entity selections
 * from the current period only and copies the query flags. Each step writes one part of the
 * structure, and none reads a part set by another.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.VarianceMode.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.VarianceMode
{
    using ConstructVarianceScalarsAndMeasureColumnsQueryResult = ConstructVarianceScalarAndMeasureColumns.ConstructScalarsAndMeasureColumnsResult;
    using ConstructVarianceScalarsAndMeasureColumnsQuery = ConstructVarianceScalarAndMeasureColumns.ConstructVarianceScalarsAndMeasureColumnsQuery;

    internal class ConstructOverallQueryStructure : IQueryHandler<ConstructOverallQueryStructureQuery, OverallQueryStructure>
    {
        public OverallQueryStructure Handle(ConstructOverallQueryStructureQuery query)
        {
            var overallStructure = new OverallQueryStructure();

            var metadataLookup = query.MetadataLookupHelper;
            // Throws InvalidOperationException if the view's dimension name is not in the
            // metadata, before any part of the structure is set.
            var dimension = metadataLookup.GetDimension(query.Query.View.Dimension);
            overallStructure.DimensionID = dimension.ID;
            // The current interval is added before the previous one; the month-to-date flag comes
            // from the view.
            overallStructure.OverallQueryPeriod = OverallQueryPeriod.WithPeriodType(query.PeriodTypeID)
                                                                    .AddPeriodInterval(query.CurrentPeriodStartAndEnd)
                                                                    .AddPeriodInterval(query.PreviousPeriodStartAndEnd)
                                                                    .WithIsMonthToDate(query.Query.View.MonthToDate);
            
            // Property columns come from the view's property list for the current dimension.
            overallStructure.PropertyColumns = new ConstructPropertyColumns().Handle(new ConstructPropertyColumnsCommand
            {
                Dimension = dimension,
                Metadata = metadataLookup,
                Properties = query.Query.View.GetPropertyListForCurrentDimension().Properties
            });

            // Receives both the current and previous intervals, along with the stream and period
            // type, and returns the measure columns and required scalars together.
            var measureAndScalarStructures = new ConstructVarianceScalarAndMeasureColumns().Handle(new ConstructVarianceScalarsAndMeasureColumnsQuery
            {
                CountMeasures = query.Query.View.CountMeasures,
                DimensionID = dimension.ID,
                Measures = query.Query.View.Measures,
                MetadataLookup = metadataLookup,
                CurrentPeriodStartAndEnd = query.CurrentPeriodStartAndEnd,
                PreviousPeriodStartAndEnd = query.PreviousPeriodStartAndEnd,
                StreamID = query.StreamID,
                PeriodTypeID = query.PeriodTypeID,
                MeasureFormattingProvider = query.MeasureFormattingProvider
            });

            // Variance mode different here -- scalar and measure columns are computed at once
            overallStructure.MeasureColumns = measureAndScalarStructures.MeasureColumns;
            overallStructure.RequiredScalars = measureAndScalarStructures.Scalars;
            
            // Only the current period is passed here, not the previous one; the database name is
            // wrapped as a QuotedIdentifier.
            overallStructure.RequiredSelections = new GenerateRequiredEntitySelectionsForQuerySelections().Handle(new GenerateRequiredEntitySelectionsForQuerySelectionsQuery
            {
                DatabaseMetadata = query.MetadataLookupHelper.DatabaseMetadata,
                DBConnection = query.DBConnection,
                PeriodStartAndEnd = query.CurrentPeriodStartAndEnd,
                PeriodTypeID = query.PeriodTypeID,
                Query = query.Query,
                StreamID = query.StreamID,
                Restrictions = query.Restrictions,
                DatabaseName = new QuotedIdentifier(query.MetadataLookupHelper.DatabaseMetadata.DatabaseName),
                QueryFlags = query.QueryFlags
            });
            // The same flags object given to the selection step is stored on the result.
            overallStructure.QueryFlags = query.QueryFlags;

            return overallStructure;
        }
    }
}
