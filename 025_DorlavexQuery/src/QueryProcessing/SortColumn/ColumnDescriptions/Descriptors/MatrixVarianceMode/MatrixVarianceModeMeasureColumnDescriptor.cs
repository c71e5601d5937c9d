/*
 * Describes matrix variance mode measure columns. The Total block comes first, then one block per
 * matrix criterion, grouped by the Link of that criterion's first entity. Each block makes two
 * passes over the measures: the first gives every measure an IndependantEnd base column and an
 * IndependantStart base column, and the second gives every measure a Variance column and a List
 * column. So with measures A and B, a block reads A End, A Start, B End, B Start, A Variance, A
 * List, B Variance, B List. Three measures and two criteria give 4 × 3 × (1 + 2) = 36 columns.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.MatrixVarianceMode
{
    internal class MatrixVarianceModeMeasureColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            // These three values are read once up front; the measure sequence is then walked twice
            // for Total and twice more for each criterion.
            var criteriaList = query.Query.Matrix.CriteriaList;
            var stream = query.Query.View.Stream;
            var measuresToDescribe = query.GetMeasuresToDescribe();
            var columns = new List<ColumnDescription>();

            // Total
            foreach (var measureToDescribe in measuresToDescribe)
            {
                // First pass for Total: an end and start base pair for each measure, with
                // IndependantEnd ahead of IndependantStart.
                columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                {
                    Group = "Total",
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Period = new PeriodDescription { Type = DescriptionPeriodType.IndependantEnd },
                    MeasureType = measureToDescribe.MeasureType
                }));

                columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                {
                    Group = "Total",
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Period = new PeriodDescription { Type = DescriptionPeriodType.IndependantStart },
                    MeasureType = measureToDescribe.MeasureType
                }));
            }

            // Second pass for Total: the Variance and List columns set no period description,
            // unlike the base pair.
            foreach (var measureToDescribe in measuresToDescribe)
            {
                columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                {
                    Group = "Total",
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Variance,
                    MeasureType = measureToDescribe.MeasureType
                }));

                columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                {
                    Group = "Total",
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.List,
                    MeasureType = measureToDescribe.MeasureType
                }));
            }

            foreach (var criteria in criteriaList)
            {
                // The group is the first entity's Link, so a criterion with no entities makes
                // First() throw.
                var link = criteria.Entities.First().Link;
                foreach (var measureToDescribe in measuresToDescribe)
                {
                    columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                    {
                        Group = link,
                        Stream = stream,
                        MeasureColumnType = DescriptionMeasureColumnType.Base,
                        Period = new PeriodDescription { Type = DescriptionPeriodType.IndependantEnd },
                        MeasureType = measureToDescribe.MeasureType
                    }));

                    columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                    {
                        Group = link,
                        Stream = stream,
                        MeasureColumnType = DescriptionMeasureColumnType.Base,
                        Period = new PeriodDescription { Type = DescriptionPeriodType.IndependantStart },
                        MeasureType = measureToDescribe.MeasureType
                    }));
                }

                // Repeats the Total block's second pass under this criterion's group, after all of
                // its base pairs.
                foreach (var measureToDescribe in measuresToDescribe)
                {
                    columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                    {
                        Group = link,
                        Stream = stream,
                        MeasureColumnType = DescriptionMeasureColumnType.Variance,
                        MeasureType = measureToDescribe.MeasureType
                    }));

                    columns.Add(ColumnDescription.ForMeasure(measureToDescribe.Name, new MeasureColumnDescription
                    {
                        Group = link,
                        Stream = stream,
                        MeasureColumnType = DescriptionMeasureColumnType.List,
                        MeasureType = measureToDescribe.MeasureType
                    }));                   
                }
            }

            return columns;
        }
    }
}
