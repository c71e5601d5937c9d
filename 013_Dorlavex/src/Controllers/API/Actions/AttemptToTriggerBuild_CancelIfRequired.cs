/*
 * Runs a database build through an injected handler, first cancelling and waiting out any build
 * already in progress for the same database. Handle reads the status from the database context. If
 * the status is Building, a CancelDatabaseBuild made from the same repository, context and job
 * service cancels the job, and the status is polled until it changes. Only then does the injected
 * build handler run.
 */
namespace Dorlavex.Controllers.API.Actions
{
	using System;
	using System.Threading;

	using Dorlavex.Master.Constants;
	using Dorlavex.Master.Contexts;
	using Dorlavex.Master.Contexts.Interfaces;
	using Dorlavex.Master.Helpers.DatabaseBuild;
	using Dorlavex.Models.Hangfire.DatabaseBuild;
	using Shared.CQS;
	using Shared.Models;

	public class AttemptToTriggerBuild_CancelIfRequired : ICommandHandler<int>
	{
		public AttemptToTriggerBuild_CancelIfRequired(
			IDatabaseContext databaseContext,
			IDatabaseRepository databaseRepository,
			ICommandHandler<int> buildHandler,
			IBuildJobService buildJobService
		)
		{
			this.BuildHandler = buildHandler;
			this.BuildJobService = buildJobService;
			this.DatabaseContext = databaseContext;
			this.DatabaseRepository = databaseRepository;
		}

		private ICommandHandler<int> BuildHandler { get; }

		private IDatabaseContext DatabaseContext { get; }

		private IDatabaseRepository DatabaseRepository { get; }

		private IBuildJobService BuildJobService { get; }

		public void Handle(int databaseID)
		{
			if (this.IsBuilding(databaseID))
			{
				new CancelDatabaseBuild(
						DatabaseRepository,
						DatabaseContext,
						BuildJobService
					)
					.Handle(databaseID);

				this.WaitForDatabaseToNotBeBuilding(databaseID);
			}

			// Reached either when no build was running or once the wait has seen the status leave
			// Building.
			this.BuildHandler.Handle(databaseID);
		}

		private DatabaseStatus GetStatus(int databaseID)
		{
			return DatabaseContext.GetStatus(databaseID);
		}

		private bool IsBuilding(int databaseID)
		{
			return this.GetStatus(databaseID) == DatabaseStatus.Building;
		}

		private void WaitForDatabaseToNotBeBuilding(int databaseID)
		{
			// Polls up to five times, sleeping one minute before each check, so the calling thread
			// blocks for about five minutes at most; a status still Building after the fifth check
			// throws the timeout exception and the new build is never started.
			for (int i = 0; i < 5; i++)
			{
				Thread.Sleep(TimeSpan.FromMinutes(1));

				if (this.IsBuilding(databaseID) == false)
				{
					return;
				}
			}

			throw new Exception("Timed out while waiting for the database build to complete.");
		}
	}
}
