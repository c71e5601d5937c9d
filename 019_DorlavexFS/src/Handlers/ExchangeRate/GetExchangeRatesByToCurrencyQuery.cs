/*
 * Names the target currency whose exchange rates are returned, matched by exact equality.
 */
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers.ExchangeRate
{
	public class GetExchangeRatesByToCurrencyQuery : IQuery<IEnumerable<Dorlavex.FS.Models.ExchangeRate>>
	{
		public string ToCurrency { get; set; }
	}
}
