/*
 * Holds the ID of the financial currency to remove.
 */
namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class DeleteFinancialCurrencyCommand
	{
		public int FinancialCurrencyID { get; set; }
	}
}
