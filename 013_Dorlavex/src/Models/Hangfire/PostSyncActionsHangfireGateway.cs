using CSharpFunctionalExtensions;
using Hangfire;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.PostSyncActions.Jobs;
using Dorlavex.Master.PostSyncActions.Jobs;
using Shared.App.Session;

namespace Dorlavex.Models.Hangfire
{
	public class PostSyncActionsHangfireGateway : IPostSyncActionBackgroundJobGateway
	{
		private readonly ICurrentSession _currentSession;

		public PostSyncActionsHangfireGateway(ICurrentSession currentSession)
		{
			_currentSession = currentSession;
		}

		/// <summary>
		/// Queues the preview run of the given SQL for the action under the current session's
		/// user and subdomain; the Hangfire job ID becomes the action's job ID.
		/// </summary>
		public Result<JobId> QueueScriptPreview(PostSyncActionId actionId, PostSyncActionSql sql)
		{
			var username = _currentSession.Username;
			var subdomain = _currentSession.Subdomain;
			var actionIdValue = actionId.Value;
			var sqlValue = sql.Value;
			return Result.Try(() => JobId.From(BackgroundJob.Enqueue(() => RunScriptPreview(actionIdValue, sqlValue, username, subdomain, JobCancellationToken.Null))),
				ex => $"Queuing the script preview of Post Sync Action {actionId} failed with exception: {ex.Message}");
		}

		/// <summary>
		/// The Hangfire job: runs the preview in a context rebuilt from the username and
		/// subdomain given at enqueue time; a cancel in Hangfire cancels the running SQL.
		/// </summary>
		public static void RunScriptPreview(int actionId, string sql, string username, string subdomain, IJobCancellationToken cancellationToken)
		{
			using (var appContext = new AppContext(CurrentSession.CreateExplicit(username, subdomain, new Dorlavex.Models.Master.IsCloudy())))
			using (var cancellationMonitor = new Dorlavex.Hangfire.HangfireCancellationMonitor(cancellationToken))
			{
				var cts = new System.Threading.CancellationTokenSource();
				cancellationMonitor.RegisterCancellationTokenSource(cts);
				cancellationMonitor.Start();
				appContext.Master.SyncScripts.ExecutePreview(actionId, sql, cts.Token);
			}
		}

		/// <summary>
		/// Fails when Hangfire cannot move the job to the deleted state, for example when it no
		/// longer exists or is already finished.
		/// </summary>
		public Result CancelScriptPreview(JobId jobId)
		{
			return Result.SuccessIf(
				BackgroundJob.Delete(jobId.Value),
				$"Job cancellation failed for job ID '{jobId}'. Hangfire state transition failed."
			);
		}
	}
}
