/*
 * Describes market mode measure columns. For each measure from GetMeasuresToDescribe it emits
 * three normal base columns named after that measure, grouped under Market, Segment and % of
 * Market in turn, each on the view's stream. Entries are ordered by measure, so measures A and B
 * give six entries: A/Market, A/Segment, A/% of Market, B/Market, B/Segment, B/% of Market.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.MarketMode
{
    internal class MarketModeMeasureColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var columns = new List<ColumnDescription>();

            // With no measures to describe, the result is an empty list.
            foreach (var measureToDescribe in query.GetMeasuresToDescribe()) {
                // The three entries for one measure share a name; only Group tells them apart.
                columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                {
                    MeasureType = DescriptionMeasureType.Normal,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = query.Query.View.Stream,
                    Group = ColumnNames.MARKET
                }));
                columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                {
                    MeasureType = DescriptionMeasureType.Normal,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = query.Query.View.Stream,
                    Group = ColumnNames.SEGMENT
                }));
                columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                {
                    MeasureType = DescriptionMeasureType.Normal,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = query.Query.View.Stream,
                    Group = ColumnNames.PERCENTAGE_OF_MARKET
                }));
            }

            return columns;
        }
    }
}
