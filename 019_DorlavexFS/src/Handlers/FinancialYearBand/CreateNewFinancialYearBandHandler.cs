/*
 * Adds a new financial year band for the command's database and adjusts its EndAt with
 * EndOfDayForSqlServer before staging the insert.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Shared.CQS;
using Shared.Extensions;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.FinancialYearBand
{
	public class CreateNewFinancialYearBandHandler : ICommandHandler<CreateNewFinancialYearBandCommand>
	{
		private readonly DbSet<EFFinancialYearBand> _dbFinancialYearBands;
		private readonly IMapper _mapper;

		public CreateNewFinancialYearBandHandler(DbSet<EFFinancialYearBand> dbFinancialYearBands, IMapper mapper)
		{
			_dbFinancialYearBands = dbFinancialYearBands;
			_mapper = mapper;
		}

		public void Handle(CreateNewFinancialYearBandCommand bandCommand)
		{
			var entity = _mapper.Map<EFFinancialYearBand>(bandCommand.FinancialYearBand);
			// The ID is reset to 0 so that any key carried by the incoming model is discarded for
			// the new row.
			entity.ID = 0;
			entity.DatabaseID = bandCommand.DatabaseID;
			entity.EndAt = entity.EndAt.EndOfDayForSqlServer();
			_dbFinancialYearBands.Add(entity);
		}
	}
}
