/*
 * Carries the set of exchange rates to store, and is marked as an exchange-rate mutation command
 * so the validation decorator can wrap its handler.
 */
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers.ExchangeRate
{
	public class CreateNewExchangeRatesCommand : IExchangeRateMutationCommand
	{
		public ICollection<Dorlavex.FS.Models.ExchangeRate> ExchangeRates { get; set; }
	}
}
