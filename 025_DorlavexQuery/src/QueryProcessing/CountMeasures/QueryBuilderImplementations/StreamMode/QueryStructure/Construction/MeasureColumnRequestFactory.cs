/*
 * Builds the request objects that the column factories turn into measure and count-measure columns
 * for one stream and one period. Both methods resolve the stream name to an ID through the query's
 * metadata lookup and pass on the period and the shared scalar collection. Each title comes from
 * the caller's getTitle applied to the prefix and a measure label.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.QueryModels;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.ColumnGroups;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode.QueryStructure.Construction;
using System;
using Measure = Dorlavex.QueryModels.QueryXml.Measure;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode.QueryStructure.Construction
{
    internal static class MeasureColumnRequestFactory
    {
        public static MeasureColumnRequest CreateMeasureColumn(Measure queryMeasure,
                                                               ConstructStreamScalarAndMeasureColumns.ConstructStreamScalarsAndMeasureColumnsQuery query,
                                                               ScalarCollection scalars,
                                                               PeriodStartAndEnd period,
                                                               string columnPrefix,
                                                               string streamName,
                                                               Func<string, string, string> getTitle)
        {
            // The database measure is found by the query measure's name, and the title and format
            // below then use the database measure's name.
            var databaseMeasure = query.MetadataLookup.GetMeasure(queryMeasure.Name);
            var streamId = query.MetadataLookup.GetStreamId(streamName);
            // Format is looked up by measure name through the query's formatting provider.
            var format = query.MeasureFormattingProvider.FindForUserDatabaseOrDefault(databaseMeasure.Name);
            // Scalar measures come from the whole metadata lookup, not just the measure being
            // built.
            var databaseScalarMeasures = GetDatabaseScalarsForExpressionReplacement.ForMetadataLookup(query.MetadataLookup);
            // Placeholder replacement is bound to the period passed in, so the current and
            // previous-period columns of one stream each follow their own period.
            var replacePeriodBasedPlaceholders = new ReplacePeriodBasedPlaceholders(period);

            var togo = new MeasureColumnRequest
            {
                Title = getTitle(columnPrefix, databaseMeasure.Name),
                DatabaseMeasure = databaseMeasure,
                DatabaseScalarMeasures = databaseScalarMeasures,
                RequiredScalars = scalars,
                Format = format,
                LookupHelper = query.MetadataLookup,
                StreamId = streamId,
                ReplacePlaceholders = replacePeriodBasedPlaceholders,
                Period = period
            };

            return togo;
        }

        public static CountMeasureColumnRequest CreateCountMeasureColumn(CountMeasure queryCountMeasure,
                                 ConstructStreamScalarAndMeasureColumns.ConstructStreamScalarsAndMeasureColumnsQuery query,
                                 ScalarCollection scalars,
                                 PeriodStartAndEnd period,
                                 string columnPrefix,
                                 string streamName,
                                 Func<string, string, string> getTitle)
        {
            var streamId = query.MetadataLookup.GetStreamId(streamName);
            // The count measure's name is resolved as a dimension through the metadata lookup.
            var dimensionId = query.MetadataLookup.GetDimensionId(queryCountMeasure.Name);
            
            // Same label as the caller's COUNT, so this column's title uses the "Count (name)"
            // form that the caller also uses in variance titles.
            const string COUNT = "Count";

            // Unlike the measure request, this request sets no format, placeholder replacer or
            // database measure.
            var togo = new CountMeasureColumnRequest
            {
                StreamId = streamId,
                DimensionId = dimensionId,
                Period = period,
                RequiredScalars = scalars,
                Title = getTitle(columnPrefix, COUNT + " (" + queryCountMeasure.Name + ")")
            };

            return togo;
        }
    }
}
