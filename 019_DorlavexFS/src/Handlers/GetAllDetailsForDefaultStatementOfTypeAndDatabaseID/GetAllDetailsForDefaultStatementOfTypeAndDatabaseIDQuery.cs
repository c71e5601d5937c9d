/*
 * Selects the database and statement type, such as "Profit and Loss" or "Balance Sheet", whose
 * default statement details are fetched.
 */
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers.GetAllDetailsForDefaultStatementOfTypeAndDatabaseID
{
	public class GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery : IQuery<IEnumerable<StatementDetail>>
	{
		public int DatabaseID { get; set; }
		public string StatementType { get; set; }
	}
}
