/*
 * Describes matrix mode measure columns as one Total block followed by one block per matrix
 * criterion. Each block holds one base column per measure, in measure order, with the measure's
 * own type and the view's stream. A block's group is "Total" or the Link of its criterion's first
 * entity. With two measures and three criteria this yields 2 + 3 × 2 = 8 columns.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.MatrixMode
{
    internal class MatrixModeMeasureColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var criteriaList = query.Query.Matrix.CriteriaList;
            var stream = query.Query.View.Stream;
            // The same measure sequence is walked for the Total block and again for each criterion
            // block.
            var measuresToDescribe = query.GetMeasuresToDescribe();
            var columns = new List<ColumnDescription>();

            // Total
            foreach (var measureToDescribe in measuresToDescribe)
            {
                columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                {
                    Group = "Total",
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    MeasureType = measureToDescribe.MeasureType
                }));
            }

            foreach (var criteria in criteriaList)
            {
                foreach (var measureToDescribe in measuresToDescribe)
                {
                    // Each criterion needs at least one entity, because First() throws on an empty
                    // sequence.
                    columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                    {
                        Group = criteria.Entities.First().Link,
                        Stream = stream,
                        MeasureColumnType = DescriptionMeasureColumnType.Base,
                        MeasureType = measureToDescribe.MeasureType
                    }));
                }
            }

            return columns;
        }
    }
}
