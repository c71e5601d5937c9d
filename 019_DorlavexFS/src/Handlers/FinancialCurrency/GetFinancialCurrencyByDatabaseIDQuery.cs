/*
 * Selects a financial currency by the database ID it belongs to.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class GetFinancialCurrencyByDatabaseIDQuery : IQuery<Dorlavex.FS.Models.FinancialCurrency>
	{
		public int DatabaseID { get; set; }
	}
}
