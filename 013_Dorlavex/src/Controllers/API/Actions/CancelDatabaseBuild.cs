/*
 * Cancels one database's build job by raising its cancellation flag and saving it, asking the
 * build job service to cancel the stored job ID, then clearing the flag and saving again.
 */
namespace Dorlavex.Controllers.API.Actions
{
	using Dorlavex.Master.Contexts;
	using Dorlavex.Master.Contexts.Interfaces;
	using Dorlavex.Master.Helpers.DatabaseBuild;
	using Dorlavex.Master.Models;
	using Dorlavex.Models.Hangfire.DatabaseBuild;
	using Shared.CQS;

	public class CancelDatabaseBuild : ICommandHandler<int>
	{
		public CancelDatabaseBuild(
			IDatabaseRepository databaseRepository,
			IDatabaseContext databaseContext,
			IBuildJobService buildJobService
		)
		{
			this.DatabaseRepository = databaseRepository;
			this.DatabaseContext = databaseContext;
			this.BuildJobService = buildJobService;
		}

		private IDatabaseRepository DatabaseRepository { get; }

		private IDatabaseContext DatabaseContext { get; }

		private IBuildJobService BuildJobService { get; }

		public void Handle(int databaseID)
		{
			var database = this.DatabaseRepository.GetByID(databaseID);

			// The flag is saved before CancelBuild runs, so it is stored during the cancellation;
			// if CancelBuild throws, the second update is skipped and the flag stays true.
			database.BuildJobCancellationRequested = true;

			this.DatabaseContext.Update(database);

			this.BuildJobService.CancelBuild(database.BuildJobID);

			database.BuildJobCancellationRequested = false;

			this.DatabaseContext.Update(database);
		}
	}
}
