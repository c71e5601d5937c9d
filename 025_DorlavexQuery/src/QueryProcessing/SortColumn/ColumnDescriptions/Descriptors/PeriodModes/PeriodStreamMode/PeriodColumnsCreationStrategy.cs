/*
 * In period stream mode, produces four columns for a measure in one period, all sharing the
 * caller's period description. They are a base column on the view's stream, a base column on the
 * first variance stream, then a Variance column and a List column with no stream set. Unlike
 * period mode, none of these columns carries the measure's type.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodStreamMode
{
    public class PeriodColumnsCreationStrategy : IPeriodColumnsCreationStrategy
    {
        public IEnumerable<ColumnDescription> CreatePeriodColumns(
            MeasureToDescribe measure,
            SortColumnIndexQuery query,
            PeriodDescription periodDescription
        )
        {
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    Stream = query.Query.View.Stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Period = periodDescription
                }
            );

            // The view needs at least one variance stream or First() throws; since this is an
            // iterator, that happens only after the first column has been yielded.
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    Stream = query.Query.View.VarianceStreams.First().Name,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Period = periodDescription
                }
            );

            // The Variance and List columns differ only in MeasureColumnType.
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.Variance,
                    Period = periodDescription
                }
            );

            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    MeasureColumnType = DescriptionMeasureColumnType.List,
                    Period = periodDescription
                }
            );
        }
    }
}
