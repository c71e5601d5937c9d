/*
 * Identifies statements by exact name within one database; details from every matching statement
 * come back together.
 */
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers.GetAllDetailsByStatementNameAndDatabaseID
{
	public class GetAllDetailsByStatementNameAndDatabaseIDQuery : IQuery<IEnumerable<StatementDetail>>
	{
		public int DatabaseID { get; set; }
		public string StatementName { get; set; }
	}
}
