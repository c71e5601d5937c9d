/*
 * In period mode, produces the total column for a measure: one base column on the view's stream,
 * with the measure's type, a "Total" placeholder and an IndependantEnd period type. When the query
 * has a BBF stream, no total column is produced.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodMode
{
    public class TotalColumnsCreationStrategy : ITotalColumnsCreationStrategy
    {
        public IEnumerable<ColumnDescription> CreateTotalColumns(
            MeasureToDescribe measure,
            SortColumnIndexQuery query
        )
        {
            // yield break ends the iterator at once, so callers get an empty sequence, not null.
            if (query.HasBbfStream()) {
                yield break;
            }

            yield return ColumnDescription.ForMeasure(
                measure.Name,
                new MeasureColumnDescription
                {
                    Stream = query.Query.View.Stream,
                    MeasureColumnType = DescriptionMeasureColumnType.Base,
                    MeasureType = measure.MeasureType,
                    Period = new PeriodDescription
                    {
                        Placeholder = "Total",
                        Type = DescriptionPeriodType.IndependantEnd,
                    },
                }
            );
        }
    }
}
