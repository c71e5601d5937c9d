/*
 * Stages removal of a budget mapping together with every statistical-stream row whose
 * BudgetMappingID matches it. Both removals are only tracked in the context, so they take effect
 * when the caller saves.
 */
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.DeleteBudgetMapping
{
	public class DeleteBudgetMappingHandler : ICommandHandler<DeleteBudgetMappingCommand>
	{
		private readonly DbSet<EFBudgetMappingStatisticalStream> _dbBudgetMappingStatisticalStreams;
		private readonly DbSet<EFBudgetMapping> _dbBudgetMappings;

		public DeleteBudgetMappingHandler(DbSet<EFBudgetMapping> dbBudgetMappings, DbSet<EFBudgetMappingStatisticalStream> dbBudgetMappingStatisticalStreams)
		{
			_dbBudgetMappings = dbBudgetMappings;
			_dbBudgetMappingStatisticalStreams = dbBudgetMappingStatisticalStreams;
		}

		public void Handle(DeleteBudgetMappingCommand command)
		{
			// The stream rows are found by filtering on the foreign key. The mapping itself is
			// looked up by primary key through Find, which checks tracked entities before it
			// queries the database.
			_dbBudgetMappingStatisticalStreams.RemoveRange(_dbBudgetMappingStatisticalStreams.Where(budgetMappingStatsStream => budgetMappingStatsStream.BudgetMappingID == command.BudgetMappingID));
			_dbBudgetMappings.Remove(_dbBudgetMappings.Find(command.BudgetMappingID));
		}
	}
}
