/*
 * Lists the view's transaction properties as property columns, then one measure column per
 * measure.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.TransactionMode
{
    using System.Collections.Generic;
    using static Dorlavex.QueryModels.QueryXml;
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    internal class TransactionModeColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var columnDescriptions = new List<ColumnDescription>();
            var properties = query.Query.View.TransactionProperties;
            var measures = query.GetMeasuresToDescribe();

            // Properties come from the view's TransactionProperties rather than from per-dimension
            // property lists. Each column sets only a dimension, not a level.
            foreach (var property in properties)
            {
                columnDescriptions.Add(ColumnDescription.ForProperty(property.Name, new PropertyColumnDescription
                {
                    Dimension = property.Dimension
                }));
            }

            foreach (var measure in measures)
            {
                // Measure columns set only the measure type; no stream, column type, group or
                // period is given in the initializer.
                columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                {
                    MeasureType = measure.MeasureType
                }));
            }

            return columnDescriptions;
        }
    }
}
