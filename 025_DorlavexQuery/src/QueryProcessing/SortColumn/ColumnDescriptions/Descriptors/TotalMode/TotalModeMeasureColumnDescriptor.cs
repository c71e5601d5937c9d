/*
 * Yields one value column per measure, in measure order, for the view's main stream. Group and
 * period are not set in the initializer, and an empty measure list gives an empty result.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.TotalMode
{
    using System.Linq;

    public class TotalModeMeasureColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var measures = query.GetMeasuresToDescribe();

            return measures.Select(measure => ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
            {
                Stream = query.Query.View.Stream,
                MeasureColumnType = DescriptionMeasureColumnType.Value,
                MeasureType = measure.MeasureType
            })).ToList();
        }
    }
}
