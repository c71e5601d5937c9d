/*
 * Names the database whose statements are synchronised and the metadata describing its dimensions
 * and streams.
 */
using Dorlavex.Database.Metadata;

namespace Dorlavex.FS.StatementStructure
{
	public class SynchroniseGroupsForEachStatementCommand
	{
		public int DatabaseID { get; set; }
		public DatabaseMetadata DatabaseMetadata { get; set; }
	}
}
