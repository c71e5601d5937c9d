/*
 * Replaces stored exchange rates by target currency. Every existing rate whose ToCurrency appears
 * in the command is removed, then the command's rates are added, and nothing is saved here.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.ExchangeRate
{
	public class CreateNewExchangeRatesHandler : ICommandHandler<CreateNewExchangeRatesCommand>
	{
		private readonly DbSet<EFExchangeRate> _dbExchangeRate;
		private readonly IMapper _mapper;

		public CreateNewExchangeRatesHandler(DbSet<EFExchangeRate> dbExchangeRate, IMapper mapper)
		{
			_dbExchangeRate = dbExchangeRate;
			_mapper = mapper;
		}

		public void Handle(CreateNewExchangeRatesCommand command)
		{
			var entities = _mapper.Map<System.Collections.Generic.ICollection<EFExchangeRate>>(command.ExchangeRates);
			var uniqueReportingCurrencies = command.ExchangeRates.Select(exchangeRate => exchangeRate.ToCurrency).Distinct();
			// This query is lazy and runs when RemoveRange enumerates it. For example, incoming
			// rates to EUR and USD drop every stored EUR and USD row and leave GBP rows untouched.
			var entitiesByReportingCurrency = _dbExchangeRate.Where(exchangeRate => uniqueReportingCurrencies.Contains(exchangeRate.ToCurrency));
			_dbExchangeRate.RemoveRange(entitiesByReportingCurrency);
			_dbExchangeRate.AddRange(entities);
		}
	}
}
