/*
 * Holds the details whose identifiers are scanned; an empty set yields the first identifier, a.
 */
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.FS.StatementStructure
{
	public class GetNextIdentifierForStatementDetailQuery: IQuery<string>
	{
		public IEnumerable<StatementDetail> CurrentStatementDetails { get; set; }
	}
}
