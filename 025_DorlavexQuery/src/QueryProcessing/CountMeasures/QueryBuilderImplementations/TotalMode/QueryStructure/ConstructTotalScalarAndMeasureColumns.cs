/*
 * Builds the measure columns, and the scalars they require, for a total-mode query over a single
 * stream and period. Ordinary measures are resolved through the metadata lookup and built by
 * MeasureColumnFactory, then count measures are built by CountMeasureColumnFactory. The returned
 * list therefore holds every ordinary measure first, in query order, followed by the count
 * measures. One ScalarCollection is handed to every factory call and returned with the columns.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;
using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.TotalMode.QueryStructure
{
    internal class ConstructTotalScalarAndMeasureColumns
    {
        internal ConstructScalarsAndMeasureColumnsResult Handle(ConstructTotalScalarsAndMeasureColumnsQuery query)
        {
            var measureColumns = new List<MeasureColumn>();
            var scalars = new ScalarCollection();
            // The database scalars and the period placeholder replacer are created once, before
            // the loops, and shared by every ordinary measure column.
            var allDatabaseScalars = GetDatabaseScalarsForExpressionReplacement.ForMetadataLookup(query.MetadataLookup);
            var replacePlaceholders = new ReplacePeriodBasedPlaceholders(query.PeriodStartAndEnd);

            foreach (QueryXml.Measure measure in query.Measures)
            {
                Measure databaseMeasure = query.MetadataLookup.GetMeasure(measure.Name);
                // The column title and the format lookup use the database measure's name from
                // metadata, not the name as written in the query.
                var measureName = databaseMeasure.Name;
                var format = query.MeasureFormattingProvider.FindForUserDatabaseOrDefault(databaseMeasure.Name);
                MeasureColumn measureColumn = MeasureColumnFactory.Create(new MeasureColumnRequest
                {
                    Title = measureName,
                    DatabaseMeasure = databaseMeasure,
                    DatabaseScalarMeasures = allDatabaseScalars,
                    RequiredScalars = scalars,
                    Format = format,
                    LookupHelper = query.MetadataLookup,
                    StreamId = query.StreamID,
                    ReplacePlaceholders = replacePlaceholders,
                    Period = query.PeriodStartAndEnd
                });
                measureColumns.Add(measureColumn);
            }

            // Count measures are given no format from the provider, and their dimension ID is
            // looked up by the count measure's own name. For example, a count measure named Visits
            // gets the title Count (Visits).
            foreach (CountMeasure measure in query.CountMeasures)
            {
                var countMeasureName = measure.Name;
                var countMeasureDimensionId = query.MetadataLookup.GetDimensionId(countMeasureName);
                var title = "Count (" + countMeasureName + ")";
                MeasureColumn measureColumn = CountMeasureColumnFactory.Create(new CountMeasureColumnRequest
                {
                    StreamId = query.StreamID,
                    DimensionId = countMeasureDimensionId,
                    Period = query.PeriodStartAndEnd,
                    RequiredScalars = scalars,
                    Title = title,
                });
                measureColumns.Add(measureColumn);
            }

            return new ConstructScalarsAndMeasureColumnsResult
            {
                MeasureColumns = measureColumns,
                Scalars = scalars
            };
        }

        /// <summary>
        /// Input for Handle. A null Measures or CountMeasures list throws when its loop starts,
        /// while an empty one adds no columns.
        /// </summary>
        internal class ConstructTotalScalarsAndMeasureColumnsQuery
        {
            internal IList<CountMeasure> CountMeasures { get; set; }
            internal int DimensionID { get; set; }
            internal MetadataLookupHelper MetadataLookup { get; set; }
            internal IList<QueryXml.Measure> Measures { get; set; }
            internal PeriodStartAndEnd PeriodStartAndEnd { get; set; }
            internal int PeriodTypeID { get; set; }
            internal int StreamID { get; set; }
            internal IMeasureFormattingProvider MeasureFormattingProvider { get; set; }
        }

        /// <summary>
        /// Pairs the ordered measure columns with the ScalarCollection that every factory call in
        /// Handle was given.
        /// </summary>
        internal class ConstructScalarsAndMeasureColumnsResult
        {
            internal List<MeasureColumn> MeasureColumns { get; set; }
            internal ScalarCollection Scalars { get; set; }
        }
    }
}
