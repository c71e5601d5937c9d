/*
 * Assembles the OverallQueryStructure for a stream-mode query from a request that carries the
 * parsed query, the current and previous period ranges, the stream names and the metadata. The
 * handler resolves the view's dimension once through the metadata lookup. It then fills the
 * structure step by step: the period set, the property columns, the measure columns with the
 * scalars they require, and the entity selections. Each of these comes from its own handler, given
 * a command or query object built here. StreamModeQueryBuilder is the caller shown, and it fills
 * the request type defined below.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Shared.Sql.Connection;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode
{
    internal class ConstructOverallQueryStructure : IQueryHandler<ConstructOverallQueryStructureQuery, OverallQueryStructure>
    {
        public OverallQueryStructure Handle(ConstructOverallQueryStructureQuery query)
        {
            var structure = new OverallQueryStructure();

            MetadataLookupHelper metadataLookup = query.MetadataLookupHelper;
            // The dimension is resolved from the view's dimension name. Its ID is stored on the
            // structure and passed to the measure-column handler, and the Dimension object itself
            // goes to the property-column handler.
            Dimension dimension = metadataLookup.GetDimension(query.Query.View.Dimension);

            structure.DimensionID = dimension.ID;
            // The overall period is built fluently from the period type and two intervals, current
            // then previous, so it covers both ranges; the measure-column handler also receives
            // each range separately.
            structure.OverallQueryPeriod = OverallQueryPeriod.WithPeriodType(query.PeriodTypeID)
                                                             .AddPeriodInterval(query.CurrentPeriodStartAndEnd)
                                                             .AddPeriodInterval(query.PreviousPeriodStartAndEnd);

            structure.PropertyColumns = new ConstructPropertyColumns().Handle(
                new ConstructPropertyColumnsCommand
                {
                    Dimension = dimension,
                    Metadata = metadataLookup,
                    Properties = query.Query.View.GetPropertyListForCurrentDimension().Properties,
                }
            );

            // Measure and count-measure columns are built together with the scalars they require,
            // as one result that is split into MeasureColumns and RequiredScalars just below. The
            // stream name, the variance stream names and both periods are passed through.
            var scalarsAndMeasures = new ConstructStreamScalarAndMeasureColumns().Handle(
                new ConstructStreamScalarAndMeasureColumns.ConstructStreamScalarsAndMeasureColumnsQuery
                {
                    CountMeasures = query.Query.View.CountMeasures,
                    DimensionID = dimension.ID,
                    Measures = query.Query.View.Measures,
                    MetadataLookup = metadataLookup,
                    CurrentPeriodStartAndEnd = query.CurrentPeriodStartAndEnd,
                    PreviousPeriodStartAndEnd = query.PreviousPeriodStartAndEnd,
                    StreamName = query.StreamName,
                    VarianceStreamNames = query.VarianceStreamNames,
                    PeriodTypeID = query.PeriodTypeID,
                    MeasureFormattingProvider = query.MeasureFormattingProvider
                });

            structure.MeasureColumns = scalarsAndMeasures.MeasureColumns;
            structure.RequiredScalars = scalarsAndMeasures.Scalars;

            // Entity selections are worked out against the database through the connection, using
            // only the current period and not the previous one. The stream ID is looked up from
            // the stream name, and the database name is wrapped in a QuotedIdentifier.
            structure.RequiredSelections = new GenerateRequiredEntitySelectionsForQuerySelections().Handle(new GenerateRequiredEntitySelectionsForQuerySelectionsQuery()
            {
                DatabaseMetadata = query.MetadataLookupHelper.DatabaseMetadata,
                DBConnection = query.DBConnection,
                PeriodStartAndEnd = query.CurrentPeriodStartAndEnd,
                PeriodTypeID = query.PeriodTypeID,
                Query = query.Query,
                StreamID = metadataLookup.GetStreamId(query.StreamName),
                Restrictions = query.Restrictions,
                DatabaseName = new QuotedIdentifier(query.MetadataLookupHelper.DatabaseMetadata.DatabaseName),
                QueryFlags = query.QueryFlags,
            });

            structure.QueryFlags = query.QueryFlags;

            return structure;
        }
    }

    /// <summary>
    /// Request object carrying the values the handler above reads. Nothing here is validated, so a
    /// missing value surfaces only inside the handler or the handlers it calls.
    /// </summary>
    internal class ConstructOverallQueryStructureQuery : IQuery<OverallQueryStructure>
    {
        public QueryXml Query { get; set; }

        internal PeriodStartAndEnd CurrentPeriodStartAndEnd { get; set; }
        internal PeriodStartAndEnd PreviousPeriodStartAndEnd { get; set; }
        internal string StreamName { get; set; }
        internal List<string> VarianceStreamNames { get; set; }
        internal int DimensionID { get; set; }
        internal int PeriodTypeID { get; set; }
        internal IMeasureFormattingProvider MeasureFormattingProvider { get; set; }
        internal MetadataLookupHelper MetadataLookupHelper { get; set; }
        internal IWrappedDBConnection DBConnection { get; set; }
        internal NormalizedRestriction Restrictions { get; set; }
        internal IQueryFlags QueryFlags { get; set; }
    }
}
