/*
 * In period variance mode, produces the four total columns for a measure, all on the view's stream
 * with a "Total" placeholder. They are an IndependantEnd base column, an IndependantStart base
 * column, then Variance and List columns with a Base period type. This matches the shape of this
 * mode's period columns but has no offset or period type id. Like them, it never reads the view's
 * variance streams.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodVarianceMode
{
    public class TotalColumnsCreationStrategy : ITotalColumnsCreationStrategy
    {
        public IEnumerable<ColumnDescription> CreateTotalColumns(
            MeasureToDescribe measure,
            SortColumnIndexQuery query
        )
        {
            // Used for all four columns, including Variance and List, whereas the period stream
            // mode totals leave those two without a stream.
            var currentStream = query.Query.View.Stream;

            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = currentStream,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.IndependantEnd
                    }
                }
            );
            // Matches the column above except for IndependantStart, completing the end and start
            // pair for the total.
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Stream = currentStream,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.IndependantStart
                    }
                }
            );
            // The Variance and List totals differ only in MeasureColumnType; no measure type is
            // set on any column here.
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.Variance,
                    Stream = currentStream,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.Base
                    }
                }
            );
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.List,
                    Stream = currentStream,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.Base
                    }
                }
            );
        }
    }
}
