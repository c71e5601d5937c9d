using Dorlavex.Sync.Entities;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Abstractions.SyncScript
{
    /// <summary>
    /// The table a sync script's preview run leaves its result in.
    /// </summary>
    public static class PreviewTableUtilities
    {
        /// <summary>
        /// Drops the script's preview result table, if it exists.
        /// </summary>
        public static void DropPreviewTable(this IWrappedSqlConnection connection, EFSyncScript script)
        {
            connection.DropTable(script.ResultTableName, script.ResultSchemaName);
        }
    }
}
