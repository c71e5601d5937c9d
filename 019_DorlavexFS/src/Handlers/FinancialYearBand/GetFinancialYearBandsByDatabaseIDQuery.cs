/*
 * Selects which database's financial year bands are listed.
 */
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers.FinancialYearBand
{
	public class GetFinancialYearBandsByDatabaseIDQuery : IQuery<IEnumerable<Dorlavex.FS.Models.FinancialYearBand>>
	{
		public int DatabaseID { get; set; }
	}
}
