using Hangfire;
using Dorlavex.Hangfire;
using Shared.App;
using Shared.App.Session;
using System;
using System.Net.Http;
using System.Threading;
using Dorlavex.Identity;
using Dorlavex.Master.Entities;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Models.Hangfire
{
	public static class SyncScript
	{
		public static void CancelSyncScriptPreview(int syncScriptID, Dorlavex.AppContext appContext)
		{
			// Marks a preview as canceled only if it has not started, then deletes its Hangfire
			// job regardless.
			var syncScript = appContext.Master.SyncScripts.GetByID(syncScriptID);

			//update status
			if (string.IsNullOrWhiteSpace(syncScript.JobStatus) || (syncScript.JobStatus == "Queued"))
			{
				syncScript.JobStatus = "Canceled";
				syncScript.JobMessage = "Execution Cancelled." ;
				appContext.Master.SyncScripts.Update(syncScript);
			}
			
			// Also called for running or finished previews; the status then stays as the job left
			// it.
			BackgroundJob.Delete(syncScript.JobID);
		}

		/// <summary>
		/// Queues a preview run of the given SQL for the script as the context's user. The script
		/// is marked Queued before the job exists, so a job that starts at once is not overwritten,
		/// and then records the job's ID so the preview can be cancelled.
		/// </summary>
		public static void QueueSyncScriptPreview(Dorlavex.AppContext appContext, int syncScriptID, string sql)
		{
			appContext.Master.SyncScripts.CheckCanStartNewRun(syncScriptID);

			var syncScript = appContext.Master.SyncScripts.GetByID(syncScriptID);
			syncScript.JobStatus = "Queued";
			syncScript.JobMessage = null;
			syncScript.JobSubmitted = DateTime.UtcNow;
			appContext.Master.SyncScripts.Update(syncScript);

			var username = appContext.Username;
			var subdomain = appContext.Subdomain?.Value;
			var jobID = BackgroundJob.Enqueue(() => RunSyncScriptPreview(syncScriptID, sql, username, subdomain, JobCancellationToken.Null));

			syncScript = appContext.Master.SyncScripts.GetByID(syncScriptID);
			syncScript.JobID = jobID;
			appContext.Master.SyncScripts.Update(syncScript);
		}

		/// <summary>
		/// No retries because a preview runs user SQL and re-running it after a failure or
		/// cancellation is not wanted.
		/// </summary>
		[AutomaticRetry(Attempts = 0)]
		[Queue("alpha")]
		public static void RunSyncScriptPreview(int syncScriptID, string sql, string username, string subdomain, IJobCancellationToken cancellationToken) 
		{
			using (var ctx = new Dorlavex.AppContext(CurrentSession.CreateExplicit(username, subdomain, new Dorlavex.Models.Master.IsCloudy()), null, null,
				       null, null))
			{
				// The monitor turns Hangfire job cancellation into a standard token that
				// ExecutePreview can observe.
				var source = new CancellationTokenSource();
				var monitor = new HangfireCancellationMonitor(cancellationToken);
				monitor.RegisterCancellationTokenSource(source);
				monitor.Start();

				//intentionally not wrapping in try\catch - that's done inside the context
				ctx.Master.SyncScripts.ExecutePreview(syncScriptID, sql, source.Token);

				// Not disposed if ExecutePreview throws, since there is no try/finally here.
				monitor.Dispose();
			}
		}

	}
}
