/*
 * Loads every financial currency row and maps the whole list to models in a single mapper call.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class GetAllFinancialCurrenciesHandler : IParameterlessQueryHandler<IEnumerable<Dorlavex.FS.Models.FinancialCurrency>>
	{
		private readonly DbSet<EFFinancialCurrency> _dbFinancialCurrency;
		private readonly IMapper _mapper;

		public GetAllFinancialCurrenciesHandler(DbSet<EFFinancialCurrency> dbFinancialCurrency, IMapper mapper)
		{
			_dbFinancialCurrency = dbFinancialCurrency;
			_mapper = mapper;
		}

		public IEnumerable<Dorlavex.FS.Models.FinancialCurrency> Handle()
		{
			// ToList materializes the entire table first, so the mapper works on in-memory
			// entities rather than on a live query.
			var list = _dbFinancialCurrency.ToList();
			return _mapper.Map<IEnumerable<Dorlavex.FS.Models.FinancialCurrency>>(list);
		}
	}
}
