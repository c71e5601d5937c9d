using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors;

namespace Dorlavex.Query.QueryProcessing.SortColumn
{
    /// <summary>
    /// Creates the column descriptor for a view mode.
    /// </summary>
    public interface IDescriptorFactory
    {
        IColumnDescriptor CreateDescriptorForMode(string mode);
    }
}
