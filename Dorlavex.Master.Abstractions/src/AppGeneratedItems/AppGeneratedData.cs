using System.Data;

namespace Dorlavex.Master.Abstractions.AppGeneratedItems
{
    /// <summary>
    /// App-generated data with its metadata, its rows held in a table whose columns are the item's
    /// columns.
    /// </summary>
    public class AppGeneratedData
    {
        public AppGeneratedData(AppGeneratedMetadata metadata, DataTable dataTable)
        {
            Metadata = metadata;
            Records = dataTable;
        }

        public AppGeneratedMetadata Metadata { get; }

        public DataTable Records { get; }
    }
}
