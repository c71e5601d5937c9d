/*
 * Input for ClearAccountMappings: the group names to clear, the connection to run on, and the
 * target table.
 */
using Shared.Sql.Connection;
using System.Collections.Generic;

namespace Dorlavex.FS.StatementStructure.AccountMappingUpdates
{
	public class ClearAccountMappingsCommand
	{
		public IEnumerable<string> DeletedGroups { get; set; }
        public IWrappedDBConnection SyncConnection { get; set; }
		public string TableName { get; set; }
	}
}
