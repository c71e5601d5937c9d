/*
 * Input for RenameAccountMappings: the from/to name pairs, the connection the updates run on, and
 * the table they change.
 */
using Shared.Sql.Connection;
using System.Collections.Generic;

namespace Dorlavex.FS.StatementStructure.AccountMappingUpdates
{
    public class RenameAccountMappingsCommand
    {
        public IEnumerable<StatementDetailRename> RenamedGroups { get; set; }
        public IWrappedDBConnection SyncConnection { get; set; }
        public string TableName { get; set; }
    }
}
