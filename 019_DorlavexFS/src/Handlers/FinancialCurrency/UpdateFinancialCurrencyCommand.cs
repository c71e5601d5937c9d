/*
 * Carries the edited currency model; its ID picks the row that the update handler overwrites.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class UpdateFinancialCurrencyCommand : IFinancialCurrencyMutationCommand
	{
		public Dorlavex.FS.Models.FinancialCurrency FinancialCurrency { get; set; }
	}
}
