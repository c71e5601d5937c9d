/*
 * Queues a script preview as a background job and returns its JobId in a Result; cancelling takes
 * that JobId back.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.PostSyncActions.Jobs;

namespace Dorlavex.Master.PostSyncActions.Jobs
{
    public interface IPostSyncActionBackgroundJobGateway
    {
        Result<JobId> QueueScriptPreview(PostSyncActionId actionId, PostSyncActionSql sql);
        Result CancelScriptPreview(JobId jobId);
    }
}
