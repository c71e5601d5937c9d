/*
 * Query object holding the results table whose first four column names become header labels.
 */
using Shared.CQS;
using System.Data;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers
{
	public class GetColumnNamesForHeaderRowsQuery : IQuery<IEnumerable<string>>
	{
		public DataTable ResultsTable { get; set; }
	}
}
