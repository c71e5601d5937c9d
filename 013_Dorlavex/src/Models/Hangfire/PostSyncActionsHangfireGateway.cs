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
