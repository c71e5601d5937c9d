/*
 * Handles preview requests on post sync actions: running the staging action, queuing and canceling
 * SQL script previews, reading a finished preview's result table, and storing and paging ad hoc
 * SQL view previews. Each public method first checks authorisation and ids, then loads the sync
 * sources and finds the parent source and the action through base class helpers. Queue and cancel
 * go through the background job gateway, then write the changed action back through its source and
 * the repository and log the attempt. Failures are raised as BadRequestException, and an expired
 * view preview as NotFoundException.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.PostSyncActions.Jobs;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.App;
using Dorlavex.Master.Handlers.SqlPreview;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using Dorlavex.Master.SyncSources;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Source.PostSyncActions;
using Dorlavex.Sync.Server.MappingExtensions;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Logging.Logger.ApplicationErrors;
using System.Linq;
using Dorlavex.Master.Caches;
using Dorlavex.Models;

namespace Dorlavex.Master.PostSyncActions
{
    public class PostSyncActionPreviewService : PostSyncActionServiceBase, IPostSyncActionPreviewService
    {
        /// <summary>
        /// Number of rows in the first page returned by PostViewPreview; later pages are sized by
        /// the caller's page request.
        /// </summary>
        private const int DEFAULT_VIEW_PREVIEW_PAGE_SIZE = 10;
        private readonly IPostSyncActionBackgroundJobGateway _backgroundJobGateway;
        private readonly ISyncViewPreviewCache _syncViewPreviewCache;
        private readonly IPostSyncActionRepository _postSyncActionRepository;
        private readonly ISyncSourceRepository _syncSourceRepository;
        private readonly IStagingActionRunner _stagingActionRunner;
        private readonly IApplicationErrorLogger _applicationErrorLogger;

        public PostSyncActionPreviewService(IPostSyncActionBackgroundJobGateway backgroundJobGateway,
            ISyncViewPreviewCache syncViewPreviewCache,
            IPostSyncActionRepository postSyncActionRepository,
            ISyncSourceRepository syncSourceRepository,
            IAuthorisationRequestor authorisationRequestor,
            ISessionSummaryProvider sessionSummaryProvider,
            IStagingActionRunner stagingActionRunner,
            IApplicationErrorLogger applicationErrorLogger)
            : base(authorisationRequestor, syncSourceRepository, sessionSummaryProvider)
        {
            _backgroundJobGateway = backgroundJobGateway;
            _syncViewPreviewCache = syncViewPreviewCache;
            _postSyncActionRepository = postSyncActionRepository;
            _syncSourceRepository = syncSourceRepository;
            _stagingActionRunner = stagingActionRunner;
            _applicationErrorLogger = applicationErrorLogger;
        }

        public void RunStagingAction(int sourceId, int actionId, string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            // StagingItemTemplate is a Maybe, since not every action has a staging template.
            var actionResult = GetExistingAction(parentSource, actionId).StagingItemTemplate;

            if (actionResult.HasNoValue)
            {
                throw new BadRequestException(
                    "Cannot run staging action for an action with no staging item template.");
            }

            // The target names and the flattened load configuration all come from the action's
            // template, so the runner loads into the item the template names.
            var targetSourceName = actionResult.Value.TargetSourceName.ToString();
            var targetItemName = actionResult.Value.TargetItemName.ToString();

            try
            {
                _stagingActionRunner.RunStagingAction(sourceId, actionId, targetSourceName,
                    targetItemName, StagingItemTemplateMap.ToFlattenedLoadConfigData(actionResult.Value).GetLoadTypeConfigDto());
            }
            catch (DataLoadException exception)
            {
                // Duplicate incremental keys and a blank or null incremental column are reported
                // with their message alone. Any other data load error that has an inner exception
                // is logged first, and its message points to the logs.
                switch (exception)
                {
                    case IncrementalKeyColumnsContainDuplicatedValuesException:
                    case SingleIncrementalDataColumnContainsBlankOrNullException:
                        throw new BadRequestException(exception.Message, exception);
                    default:
                        if (exception.InnerException != null)
                        {
                            _applicationErrorLogger.LogException(exception);
                            throw new BadRequestException(exception.Message + " See error logs for more details.",
                                exception);
                        }

                        throw new BadRequestException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Queues a script preview run: the action must accept a new job, the gateway creates the
        /// job, the action records it and the updated source is saved. The saved action is returned
        /// as a DTO.
        /// </summary>
        public PostSyncActionDto PostScriptPreview(int sourceId, int actionId, PostSyncActionPreviewRequest dto,
            string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            var action = GetExistingAction(parentSource, actionId);

            // Rejects a second run while one is in progress, before any job is created.
            if (!action.CanBeQueued)
            {
                throw new BadRequestException("An execution is already in progress, please refresh the page.");
            }

            var rtn = _backgroundJobGateway.QueueScriptPreview(action.ID, (PostSyncActionSql)dto.Sql);
            if (rtn.IsFailure)
            {
                throw new BadRequestException(rtn.Error);
            }

            var job = rtn.Value;

            // The job is attached to the in-memory action before saving, so the saved record shows
            // the action as queued.
            action.Queue(job);
            // Each Bind runs only when the previous step succeeded: the action goes into its
            // source, the source into the collection, and the updated source is looked up by id
            // and saved.
            var result = parentSource
                .UpdateAction(action)
                .Bind(source => syncSources.UpdateSource(source))
                .Bind(sources => _syncSourceRepository.Save(sources[parentSource.ID]));
            // Logged before the failure check, so failed saves are logged as well.
            LogResult(result, sessionId, "queued", "Queued");

            if (result.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action queuing failed with exception: {result.Error}");
            }

            // The action is read back from the saved source by name, so the DTO reflects what was
            // stored.
            var saved = result.Value.Actions[action.Name];
            return PostSyncActionMap.ToDto(saved, parentSource.ID);
        }

        /// <summary>
        /// Cancels a running preview. The action must have an execution job, and its domain state
        /// is cancelled only if the action allows it, but the gateway is asked to cancel the job
        /// either way before the source is saved.
        /// </summary>
        public void CancelScriptPreview(int sourceId, int actionId, string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            var action = GetExistingAction(parentSource, actionId);
            if (action.ExecutionJob.HasNoValue)
            {
                throw new BadRequestException($"Job cancellation failed. No job is in progress on action with ID {action.ID}.");
            }

            if (action.CanBeCancelled)
            {
                action.CancelExecution();
            }

            var rtn = _backgroundJobGateway.CancelScriptPreview(action.ExecutionJob.Value.ID);
            if (rtn.IsFailure)
            {
                throw new BadRequestException(rtn.Error);
            }

            var result = parentSource
                .UpdateAction(action)
                .Bind(source => syncSources.UpdateSource(source))
                .Bind(sources => _syncSourceRepository.Save(sources[parentSource.ID]));
            LogResult(result, sessionId, "canceled", "Canceled");

            if (result.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action canceling failed with exception: {result.Error}");
            }
        }

        /// <summary>
        /// Returns a page of the table the last preview wrote, and only once the action's execution
        /// job has status Complete.
        /// </summary>
        public TableResult GetScriptResults(int sourceId, int actionId, TableRequest request)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            var action = GetExistingAction(parentSource, actionId);

            if (action.ExecutionJob.HasNoValue || action.ExecutionJob.Value.Status != JobStatus.Complete)
            {
                throw new BadRequestException("Preview execution must finish before attempting to retrieve the results.");
            }

            var resultDt = _postSyncActionRepository.GetResults((SyncSourceId)sourceId, (PostSyncActionId)actionId);
            if (resultDt.IsFailure)
            {
                throw new BadRequestException(resultDt.Error);
            }

            var dt = resultDt.Value;
            // The first column's name is handed to FromDataTable along with the request, so the
            // result table needs at least one column.
            return TableResult.FromDataTable(dt, request, dt.Columns[0].ColumnName);
        }

        /// <summary>
        /// Runs SQL as a preview view without queuing a job. The SQL is stored in the preview cache
        /// with the [sync] schema argument, optionally limited by top. The view name comes back as
        /// the id for later page requests, along with the first page.
        /// </summary>
        public PostSyncActionPostViewPreviewResponse PostViewPreview(int sourceId, int actionId, PostSyncActionPreviewRequest request, int? top = null)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            GetExistingAction(parentSource, actionId); // just fetch existing, do not need to do anything will it

            // Blank or whitespace-only SQL is rejected before the cache is touched.
            if (string.IsNullOrWhiteSpace(request.Sql))
            {
                throw new BadRequestException("Please supply SQL to preview.");
            }

            try
            {
                var sqlPreviewView = _syncViewPreviewCache.StorePreview("[sync]", request.Sql, top);

                return new PostSyncActionPostViewPreviewResponse
                {
                    Id = sqlPreviewView.ViewName,
                    FirstPage = sqlPreviewView.GetPage(0, DEFAULT_VIEW_PREVIEW_PAGE_SIZE)
                };
            }
            catch (SqlPreviewSetupException e)
            {
                // Joins the setup message with up to two levels of inner messages; a missing level
                // adds an empty line instead of failing.
                throw new BadRequestException(e.Message + ":\n" + e.InnerException?.Message + "\n" +
                                              e.InnerException?.InnerException?.Message);
            }
        }

        /// <summary>
        /// Returns one page of a preview stored earlier by PostViewPreview, looked up by the id
        /// that call returned.
        /// </summary>
        public TableResult GetViewPreview(int sourceId, int actionId, string previewId, PageRequest pageRequest)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            GetExistingAction(parentSource, actionId); // just fetch existing, do not need to do anything will it

            var preview = _syncViewPreviewCache.RetrievePreview(previewId);

            // A null preview means the cache no longer holds that id, which is reported as not
            // found.
            if (preview == null)
            {
                throw new NotFoundException("The preview with id " + previewId + " is no longer available.");
            }

            return preview.GetPage(pageRequest.Skip, pageRequest.Take);
        }
    }
}
