/*
 * Input for a rename: the statement's ID and its new name.
 */
using Shared.CQS;

namespace Dorlavex.Master.Handlers.RenameStatement
{
	public class RenameStatementQuery : IQuery<FS.Models.Statement>
	{
		public int StatementID { get; set; }
		public string StatementName { get; set; }
	}
}
