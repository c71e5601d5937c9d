/*
 * Builds four measure-ordered blocks for the view's main stream: period-1 values, period-2 values,
 * variances, then variance percentages, giving four columns per measure. For measures M and N the
 * order is M P1, N P1, M P2, N P2, M Var, N Var, M Pct, N Pct.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.VarianceMode
{
    using System.Collections.Generic;
    using static Dorlavex.QueryModels.QueryXml;
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    internal class VarianceModeMeasureColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var columnDescriptions = new List<ColumnDescription>();
            var stream = query.Query.View.Stream;

            var measures = query.GetMeasuresToDescribe();

            foreach (var measure in measures)
            {
                // Only the two value blocks carry a PeriodDescription, and its Type separates
                // period 1 from period 2. Its offset, placeholder and period type id are not set
                // here.
                columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                {
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Value,
                    Period = new PeriodDescription
                    {
                        Type = DescriptionPeriodType.Period1
                    },
                    MeasureType = measure.MeasureType
                }));
            }

            // The period-2 block starts only after every measure's period-1 column, so a measure's
            // two period values are not adjacent.
            foreach (var measure in measures)
            {
                columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                {
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Value,
                    Period = new PeriodDescription
                    {
                        Type = DescriptionPeriodType.Period2
                    },
                    MeasureType = measure.MeasureType
                }));
            }

            // Variance and percentage columns are built without a Period.
            // MeasureColumnDescriptionMatcher therefore adds no period score when one of them is
            // the description being scored.
            foreach (var measure in measures)
            {
                columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                {
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Variance,
                    MeasureType = measure.MeasureType
                }));
            }

            foreach (var measure in measures)
            {
                columnDescriptions.Add(ColumnDescription.ForMeasure(measure.Name, new MeasureColumnDescription
                {
                    Stream = stream,
                    MeasureColumnType = DescriptionMeasureColumnType.VariancePercentage,
                    MeasureType = measure.MeasureType
                }));
            }

            return columnDescriptions;
        }
    }
}
