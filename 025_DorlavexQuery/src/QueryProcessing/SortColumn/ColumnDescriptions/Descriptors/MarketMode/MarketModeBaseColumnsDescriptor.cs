/*
 * Describes the fixed leading columns of market mode output as three calculated base measure
 * columns, named Market, Segment and % of Market in that order. Each column is tagged with the
 * view's stream. The query's measures play no part, so the list always has exactly three entries.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.MarketMode
{
    public class MarketModeBaseColumnsDescriptor : IColumnDescriptor
    {

        /// <summary>
        /// Reads only query.Query.View.Stream; the three entries share the same calculated and base
        /// settings and differ only in name.
        /// </summary>
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            return new List<ColumnDescription>
            {
                ColumnDescription.ForMeasure(ColumnNames.MARKET, new MeasureColumnDescription
                {
                    MeasureType = DescriptionMeasureType.Calculated,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = query.Query.View.Stream
                }),
                ColumnDescription.ForMeasure(ColumnNames.SEGMENT, new MeasureColumnDescription
                {
                    MeasureType = DescriptionMeasureType.Calculated,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = query.Query.View.Stream
                }),
                ColumnDescription.ForMeasure(ColumnNames.PERCENTAGE_OF_MARKET, new MeasureColumnDescription
                {
                    MeasureType = DescriptionMeasureType.Calculated,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = query.Query.View.Stream
                }),
            };
        }
    }
}
