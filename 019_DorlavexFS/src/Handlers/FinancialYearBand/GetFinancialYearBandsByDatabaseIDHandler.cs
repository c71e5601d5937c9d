/*
 * Lists one database's financial year bands ordered by EndAt ascending, mapped to models.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.FinancialYearBand
{
	public class GetFinancialYearBandsByDatabaseIDHandler : IQueryHandler<GetFinancialYearBandsByDatabaseIDQuery, IEnumerable<Dorlavex.FS.Models.FinancialYearBand>>
	{
		private readonly DbSet<EFFinancialYearBand> _dbFinancialYearBands;
		private readonly IMapper _mapper;

		public GetFinancialYearBandsByDatabaseIDHandler(DbSet<EFFinancialYearBand> dbFinancialYearBands, IMapper mapper)
		{
			_dbFinancialYearBands = dbFinancialYearBands;
			_mapper = mapper;
		}
		public IEnumerable<Dorlavex.FS.Models.FinancialYearBand> Handle(GetFinancialYearBandsByDatabaseIDQuery query)
		{
			// Filtering and sorting run in the database before ToList, while the mapping runs
			// afterwards in memory and is repeated each time the result is enumerated.
			return _dbFinancialYearBands.Where(fy => fy.DatabaseID == query.DatabaseID).OrderBy(fy => fy.EndAt).ToList().Select(fy => _mapper.Map<Dorlavex.FS.Models.FinancialYearBand>(fy));
		}
	}
}
