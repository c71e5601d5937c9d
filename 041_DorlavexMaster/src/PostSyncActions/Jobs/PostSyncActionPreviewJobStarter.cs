/*
 * Starts a background job that runs a post sync action's SQL as a preview, and caches the preview
 * output once the job completes. StartJob turns the raw source id, action id and SQL into a
 * validated domain model. It then refuses to start while an executable sync job for that model is
 * running, creates the job and attaches the task that runs the preview. When a job reports back,
 * the result callback caches a completed preview's output and passes every other outcome to
 * CancelIfNotSuccessful from the base class.
 */
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.PostSyncActions.Jobs;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.App;
using Dorlavex.Sync.Entities;
using Dorlavex.Master;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Entities;
using Dorlavex.Master.SyncSources;
using Dorlavex.Sync.Processing;
using System;
using System.Linq;

namespace Dorlavex.Master.PostSyncActions.Jobs
{
    public class PostSyncActionPreviewJobStarter : PostSyncActionJobStarterBase
    {
        /// <summary>
        /// Receives the output state of completed preview jobs, and is written only through
        /// CachePreviewOutputState.
        /// </summary>
        private readonly IPostSyncActionPreviewOutputCache _postSyncActionPreviewOutputCache;

        public PostSyncActionPreviewJobStarter(IPostSyncActionPreviewOutputCache postSyncActionPreviewOutputCache, IPostSyncActionRepository postSyncActionRepository,
            IMasterRepository masterRepository, ISyncJobRepository syncJobRepository, ISyncSourceRepository syncSourceRepository,
            IBackgroundJobGateway backgroundJobGateway, IMasterConfig masterConfig, ISyncSqlConfig syncSqlConfig, IMasterSqlConfig masterSqlConfig,
            IExecutableSyncJobLogger executableSyncJobLogger, ITaskFactory taskFactory, IRandomContainerIdProvider randomContainerIdProvider, IOOTBFeed ootbFeed)
            : base(postSyncActionRepository, masterRepository, syncJobRepository, syncSourceRepository,
                backgroundJobGateway, masterConfig, syncSqlConfig, masterSqlConfig, executableSyncJobLogger,
                taskFactory, randomContainerIdProvider, ootbFeed)
        {
            _postSyncActionPreviewOutputCache = postSyncActionPreviewOutputCache;
        }

        /// <summary>
        /// Returns true to the base class, which decides what this flag does with earlier
        /// semi-successful jobs.
        /// </summary>
        protected override bool OnlyKeepMostRecentSemiSuccessfulJob => true;

        public Result<PostSyncPreviewExecutionJob, string> StartJob(int sourceId, int actionId, string sql)
        {
            var buildModelResult = PostSyncPreviewExecutionDomainModelBuilder.BuildModel(SyncSourceId.From(sourceId), PostSyncActionId.From(actionId), PostSyncActionSql.From(sql), default);
            // Building the model can report several errors, but only the first is returned to the
            // caller as the failure message.
            if (buildModelResult.IsFailure)
            {
                return Result.Failure<PostSyncPreviewExecutionJob, string>(buildModelResult.Error.First());
            }
            var domainModel = buildModelResult.Value;

            // Checked before the job exists, so a busy container yields a failure and no preview
            // task is started.
            if (ExecutableSyncJobIsRunning(domainModel))
            {
                return Result.Failure<PostSyncPreviewExecutionJob, string>("Sync Jobs can only be started or resumed when a previous job with the same name that was completed successfully, failed, or was canceled. Only one sync job can be run per ETL container.");
            }

            var createJobResult = PostSyncPreviewExecutionJobFactory.Create(domainModel);
            if (createJobResult.IsFailure)
            {
                return Result.Failure<PostSyncPreviewExecutionJob, string>(createJobResult.Error.ToString());
            }
            var job = createJobResult.Value;

            // The payload takes its values from the validated domain model rather than the raw
            // arguments, so the task sees the same ids and SQL that passed validation.
            job.JobTask = _taskFactory.RunPostSyncSqlPreview(consolePayload: new ConsolePayloadJson
            {
                SourceId = domainModel.SyncSourceId.Value,
                PostSyncActionId = domainModel.PostSyncActionId.Value,
                Sql = domainModel.Sql.Value,
            });
            // Resubmission is given the same task object as the first run rather than a new one.
            job.ResubmitTask = job.JobTask;

            return Result.Success<PostSyncPreviewExecutionJob, string>(job);
        }
        
        protected override Action<ExecutableSyncJob> OnSyncJobResultAction => x =>
        {
            // All three conditions must hold for caching: the job completed, it is a preview job,
            // and its result carries an output state. A completed preview with a null result falls
            // through to the cancel path.
            if (x.State == ExecutableSyncJobState.Complete && x is PostSyncPreviewExecutionJob vpj && vpj.Result.Result != null)
            {
                CachePreviewOutputState(vpj.Result.Result);
                return;
            }

            CancelIfNotSuccessful(x);
        };

        private void CachePreviewOutputState(PostSyncActionPreviewOutputState result)
        {
            // Skips the write when the cache already holds an equal state, so repeated reports of
            // the same result store it once.
            if (IsSameStatePreviouslyCached(_postSyncActionPreviewOutputCache, result))
            {
                return;
            }

            _postSyncActionPreviewOutputCache.CachePostSyncPreviewExecutionState(result);
        }
    }
}
