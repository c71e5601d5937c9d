/*
 * Queues an on-demand build for one database on behalf of a custom action. It first looks the
 * database up, so an unknown ID fails with a message naming that ID instead of queuing a build. It
 * then hands a build request to the master context's Hangfire queue for the current organisation's
 * subdomain.
 */
using NLog;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels.CustomActions;
using System;
using Logger = NLog.Logger;

namespace Dorlavex.Master.Helpers.CustomAction
{
	public class DatabaseAPI : IDatabaseAPI
	{
		public DatabaseAPI(MasterContext master)
		{
			MasterContext = master;
		}

		private MasterContext MasterContext { get; }

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public void QueueBuild(int databaseID)
		{
			Logger.Info("Queue build: Custom action database API queue build for database {database.id}.", databaseID);
			try
			{
				MasterContext.DatabaseRepository.GetByID(databaseID);
			}
			catch (Exception ex)
			{
				// Only a failure whose message is exactly DATABASE_NOT_FOUND is reworded; any
				// other exception is rethrown unchanged with its stack trace.
				if (ex.Message == "DATABASE_NOT_FOUND")
				{
					throw new Exception($"The database with ID {databaseID} could not be found.");
				}
				else
				{
					throw;
				}
			}

			var buildRequest = new DatabaseBuild.BuildRequest(databaseID, Constants.DatabaseBuildRequestType.ON_DEMAND);
			// A null subdomain is passed on as its type's default value, not rejected.
			MasterContext.HangfireQueueBuild(MasterContext.Organisation.Subdomain.GetValueOrDefault(), buildRequest, Models.BuildRequestOptions.Default, false);
		}
	}
}
