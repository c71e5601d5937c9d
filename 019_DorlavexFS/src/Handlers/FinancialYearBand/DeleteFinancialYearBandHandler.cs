/*
 * Removes a financial year band by ID when one is found; a missing band is ignored, and the
 * removal is only staged until the caller saves.
 */
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Collections.Generic;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.FinancialYearBand
{
	public class DeleteFinancialYearBandHandler : ICommandHandler<DeleteFinancialYearBandCommand>
	{
		private readonly DbSet<EFFinancialYearBand> _dbFinancialYearBands;

		public DeleteFinancialYearBandHandler(DbSet<EFFinancialYearBand> dbFinancialYearBands)
		{
			_dbFinancialYearBands = dbFinancialYearBands;
		}

		public void Handle(DeleteFinancialYearBandCommand bandCommand)
		{
			var entityToRemove = _dbFinancialYearBands.Find(bandCommand.FinancialYearBandID);
			if (entityToRemove != null)
			{
				_dbFinancialYearBands.Remove(entityToRemove);
			}
		}
	}
}
