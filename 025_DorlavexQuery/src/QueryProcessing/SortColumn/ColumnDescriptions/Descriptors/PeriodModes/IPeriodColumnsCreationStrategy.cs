using System.Collections.Generic;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes
{
    /// <summary>
    /// Describes the columns one measure has for one period in a period mode.
    /// </summary>
    public interface IPeriodColumnsCreationStrategy
    {
        IEnumerable<ColumnDescription> CreatePeriodColumns(MeasureToDescribe measure, SortColumnIndexQuery query, PeriodDescription periodDescription);
    }
}
