/*
 * Returns the financial currency that belongs to one database ID; when no row matches, null is
 * passed to the mapper.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class GetFinancialCurrencyByDatabaseIDHandler : IQueryHandler<GetFinancialCurrencyByDatabaseIDQuery, Dorlavex.FS.Models.FinancialCurrency>
	{
		private readonly DbSet<EFFinancialCurrency> _dbFinancialCurrency;
		private readonly IMapper _mapper;

		public GetFinancialCurrencyByDatabaseIDHandler(DbSet<EFFinancialCurrency> dbFinancialCurrency, IMapper mapper)
		{
			_dbFinancialCurrency = dbFinancialCurrency;
			_mapper = mapper;
		}

		public Dorlavex.FS.Models.FinancialCurrency Handle(GetFinancialCurrencyByDatabaseIDQuery query)
		{
			// SingleOrDefault throws if more than one row has this DatabaseID, so at most one
			// currency per database is expected.
			var entity = _dbFinancialCurrency.SingleOrDefault(fc => fc.DatabaseID == query.DatabaseID);
			return _mapper.Map<Dorlavex.FS.Models.FinancialCurrency>(entity);
		}
	}
}
