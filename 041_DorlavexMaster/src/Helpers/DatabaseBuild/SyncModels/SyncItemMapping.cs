/*
 * Plain data holder naming one column by schema, table and column.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.SyncModels
{
    public class SyncItemMapping
    {
        public string TableSchema { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
    }
}
