/*
 * In period mode, produces one base column for a measure in a given period, using the view's
 * stream, the measure's type and the caller's period description unchanged. One measure and one
 * period therefore always give exactly one column.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodMode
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
                    MeasureType = measure.MeasureType,
                    Period = periodDescription,
                }
            );
        }
    }
}
