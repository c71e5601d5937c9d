/*
 * Carries the financial currency model to add, and is marked as a financial-currency mutation
 * command.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class CreateNewFinancialCurrencyCommand : IFinancialCurrencyMutationCommand
	{
		public Dorlavex.FS.Models.FinancialCurrency FinancialCurrency { get; set; }
	}
}
