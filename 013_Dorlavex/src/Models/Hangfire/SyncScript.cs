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
