/*
 * In period stream mode, produces the four total columns for a measure, in the same shape as the
 * period columns but with a "Total" placeholder. They are IndependantEnd base columns on the
 * view's stream and on the first variance stream, then Variance and List columns with no stream
 * and a Base period type. Each column is built with an initializer that sets Name and ColumnType =
 * Measure directly instead of going through ForMeasure. No measure type is set on any of them.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodStreamMode
{
    public class TotalColumnsCreationStrategy : ITotalColumnsCreationStrategy
    {
        public IEnumerable<ColumnDescription> CreateTotalColumns(
            MeasureToDescribe measure,
            SortColumnIndexQuery query
        )
        {
            // This entry and the next differ only in Stream, so the stream is all that separates
            // the current total from the variance-stream total.
            yield return new ColumnDescription
            {
                Name = measure.Name,
                ColumnType = DescriptionColumnType.Measure,
                MeasureColumnDescription = new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = query.Query.View.Stream,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.IndependantEnd
                    }
                }
            };
            // Needs at least one variance stream; otherwise First() throws, after the first total
            // column has already reached the consumer.
            yield return new ColumnDescription
            {
                Name = measure.Name,
                ColumnType = DescriptionColumnType.Measure,
                MeasureColumnDescription = new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = query.Query.View.VarianceStreams.First().Name,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.IndependantEnd
                    }
                }
            };
            // The Variance and List totals use a Base period type instead of IndependantEnd and
            // differ from each other only in MeasureColumnType.
            yield return new ColumnDescription
            {
                Name = measure.Name,
                ColumnType = DescriptionColumnType.Measure,
                MeasureColumnDescription = new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.Variance,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.Base
                    }
                }
            };
            yield return new ColumnDescription
            {
                Name = measure.Name,
                ColumnType = DescriptionColumnType.Measure,
                MeasureColumnDescription = new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.List,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.Base
                    }
                }
            };
        }
    }
}
