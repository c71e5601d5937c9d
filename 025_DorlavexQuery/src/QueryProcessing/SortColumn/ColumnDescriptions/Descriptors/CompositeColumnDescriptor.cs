/*
 * Concatenates each child descriptor's columns in the order the children were added, so
 * collection-initializer order sets column order. With no children it returns an empty list.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors
{
    using System.Collections.Generic;
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    public class CompositeColumnDescriptor : List<IColumnDescriptor>, IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var columns = new List<ColumnDescription>();

            foreach (var descriptor in this)
            {
                columns.AddRange(descriptor.Describe(query));
            }

            return columns;
        }
    }
}
