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
		/// Queues the sync script preview job for the action (a post sync action is a sync script)
		/// under the current session's user and subdomain; the Hangfire job ID becomes the action's
		/// job ID.
		/// </summary>
		public Result<JobId> QueueScriptPreview(PostSyncActionId actionId, PostSyncActionSql sql)
		{
			var username = _currentSession.Username;
			var subdomain = _currentSession.Subdomain;
			var actionIdValue = actionId.Value;
			var sqlValue = sql.Value;
			return Result.Try(() => JobId.From(BackgroundJob.Enqueue(() => SyncScript.RunSyncScriptPreview(actionIdValue, sqlValue, username, subdomain, JobCancellationToken.Null))),
				ex => $"Queuing the script preview of Post Sync Action {actionId} failed with exception: {ex.Message}");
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
