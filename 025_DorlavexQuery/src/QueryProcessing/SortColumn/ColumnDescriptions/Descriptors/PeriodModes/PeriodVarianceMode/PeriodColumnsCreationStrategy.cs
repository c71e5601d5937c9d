/*
 * In period variance mode, produces four columns for a measure in one period, all on the view's
 * stream: an IndependantEnd base column, an IndependantStart base column, then Variance and List
 * columns with a Base period type. It does not reuse the caller's period description. Instead each
 * column gets a new one that copies Offset, Placeholder and PeriodTypeId and sets its own Type.
 * Unlike period stream mode, no variance stream is read, and no measure type is set.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodVarianceMode
{
    public class PeriodColumnsCreationStrategy : IPeriodColumnsCreationStrategy
    {
        public IEnumerable<ColumnDescription> CreatePeriodColumns(
            MeasureToDescribe measure,
            SortColumnIndexQuery query,
            PeriodDescription periodDescription
        )
        {
            // Read once and used for all four columns; here even the Variance and List columns
            // name this stream.
            var currentStream = query.Query.View.Stream;

            // A separate description per column lets each column carry its own Type while keeping
            // the caller's offset, placeholder and period type id.
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    Stream = currentStream,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Period = new PeriodDescription
                    {
                        Type = DescriptionPeriodType.IndependantEnd,
                        Offset = periodDescription.Offset,
                        Placeholder = periodDescription.Placeholder,
                        PeriodTypeId = periodDescription.PeriodTypeId
                    }
                }
            );
            // Matches the column above except for IndependantStart, which gives the start half of
            // the end and start pair.
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    Stream = currentStream,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    Period = new PeriodDescription
                    {
                        Type = DescriptionPeriodType.IndependantStart,
                        Offset = periodDescription.Offset,
                        Placeholder = periodDescription.Placeholder,
                        PeriodTypeId = periodDescription.PeriodTypeId
                    }
                }
            );
            // The Variance and List columns share Type Base and differ only in MeasureColumnType;
            // fields of the incoming description other than the three copied are not carried over.
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    Stream = currentStream,
                    MeasureColumnType = DescriptionMeasureColumnType.Variance,
                    Period = new PeriodDescription
                    {
                        Type = DescriptionPeriodType.Base,
                        Offset = periodDescription.Offset,
                        Placeholder = periodDescription.Placeholder,
                        PeriodTypeId = periodDescription.PeriodTypeId
                    }
                }
            );
            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    Stream = currentStream,
                    MeasureColumnType = DescriptionMeasureColumnType.List,
                    Period = new PeriodDescription
                    {
                        Type = DescriptionPeriodType.Base,
                        Offset = periodDescription.Offset,
                        Placeholder = periodDescription.Placeholder,
                        PeriodTypeId = periodDescription.PeriodTypeId
                    }
                }
            );
        }
    }
}
