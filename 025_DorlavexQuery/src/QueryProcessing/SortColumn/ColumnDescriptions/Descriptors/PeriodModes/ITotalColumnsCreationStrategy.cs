using System.Collections.Generic;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes
{
    /// <summary>
    /// Describes the total columns one measure has in a period mode.
    /// </summary>
    public interface ITotalColumnsCreationStrategy
    {
        IEnumerable<ColumnDescription> CreateTotalColumns(MeasureToDescribe measure, SortColumnIndexQuery query);
    }
}
