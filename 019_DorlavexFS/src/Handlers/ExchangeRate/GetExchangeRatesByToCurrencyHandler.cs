/*
 * Returns every stored exchange rate whose ToCurrency equals the query's currency, mapped to
 * models.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.ExchangeRate
{
	public class GetExchangeRatesByToCurrencyHandler : IQueryHandler<GetExchangeRatesByToCurrencyQuery, IEnumerable<Dorlavex.FS.Models.ExchangeRate>>
	{
		private readonly DbSet<EFExchangeRate> _dbExchangeRates;
		private readonly IMapper _mapper;

		public GetExchangeRatesByToCurrencyHandler(DbSet<EFExchangeRate> dbExchangeRates, IMapper mapper)
		{
			_dbExchangeRates = dbExchangeRates;
			_mapper = mapper;
		}

		public IEnumerable<Dorlavex.FS.Models.ExchangeRate> Handle(GetExchangeRatesByToCurrencyQuery query)
		{
			// ToList runs the database query at this point. The Select on the next line is
			// deferred, so the mapping runs again in memory each time the result is enumerated.
			var entities = _dbExchangeRates.Where(er => er.ToCurrency == query.ToCurrency).ToList();
			return entities.Select(er => _mapper.Map<Dorlavex.FS.Models.ExchangeRate>(er));
		}
	}
}
