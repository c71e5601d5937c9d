using System.Collections.Generic;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors
{
    /// <summary>
    /// Describes, in order, the columns a query's result will have.
    /// </summary>
    public interface IColumnDescriptor
    {
        List<ColumnDescription> Describe(SortColumnIndexQuery query);
    }
}
