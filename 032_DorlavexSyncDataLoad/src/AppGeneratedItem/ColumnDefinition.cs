using Dorlavex.ETL;

namespace Dorlavex.Sync.DataLoad.AppGeneratedItem
{
    /// <summary>
    /// A column an app-generated item is expected to have: its name and sync data type.
    /// </summary>
    public class ColumnDefinition
    {
        public ColumnDefinition(SqlColumnName name, SyncDataType type)
        {
            Name = name;
            Type = type;
        }

        public SqlColumnName Name { get; }

        public SyncDataType Type { get; }
    }
}
