/*
 * Exposes the operations on a sync source's post-sync actions: paged and full listing, create,
 * update, delete, reordering, reverting to a stored history entry, logs, histories, query-plan
 * estimation and view generation. Reads go straight to the post-sync-action repository and are
 * mapped to DTOs through PostSyncActionMap. Changes first load the sync sources and resolve the
 * parent source and action through base-class helpers, then alter the source's action collection
 * and persist through the sync source repository. Failed Results become exceptions: failed lookups
 * raise NotFoundException, and failed writes are passed to LogResult and then raise
 * BadRequestException.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Database;
using Dorlavex.ETL;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.App;
using Dorlavex.Master.Helpers.QueryPlan;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.PostSyncActions.Read;
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;
using Dorlavex.Master.PostSyncActions.Revert;
using Dorlavex.Master.SyncSources;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// Every public method except CreateViewForPostSyncAction starts with GuardAuthorisation, so
    /// any new endpoint should keep that order before touching a repository.
    /// </summary>
    public class PostSyncActionService : PostSyncActionServiceBase, IPostSyncActionService
    {
        private readonly IPostSyncActionRepository _postSyncActionRepository;
        private readonly ISyncSourceRepository _syncSourceRepository;
        private readonly ISessionSummaryProvider _sessionSummaryProvider;
        private readonly IQueryPlanner _queryPlanner;
        private readonly ICustomPeriodTypeProvider _customPeriodTypeProvider;
        private readonly IViewColumnResolver _viewColumnResolver;

        /// <summary>
        /// The sync source repository and session summary provider are handed to the base class and
        /// also kept here; the authorisation requestor is only handed to the base.
        /// </summary>
        public PostSyncActionService(
            IPostSyncActionRepository postSyncActionRepository,
            ISyncSourceRepository syncSourceRepository,
            IAuthorisationRequestor authorisationRequestor,
            ISessionSummaryProvider sessionSummaryProvider,
            IQueryPlanner queryPlanner,
            ICustomPeriodTypeProvider customPeriodTypeProvider,
            IViewColumnResolver viewColumnResolver
        ) : base(authorisationRequestor, syncSourceRepository, sessionSummaryProvider)
        {
            _postSyncActionRepository = postSyncActionRepository;
            _syncSourceRepository = syncSourceRepository;
            _sessionSummaryProvider = sessionSummaryProvider;
            _queryPlanner = queryPlanner;
            _customPeriodTypeProvider = customPeriodTypeProvider;
            _viewColumnResolver = viewColumnResolver;
        }

        public PageResponse<PostSyncActionSummary> GetCollectionPage(int sourceID, PageRequest pageRequest)
        {
            GuardAuthorisation();
            GuardPageRequest(pageRequest);
            // The whole collection for the source is loaded and paginated in memory; the total
            // passed to PageResponse is the count of the full collection, not of the returned
            // page.
            var pageResult = _postSyncActionRepository.GetCollection((SyncSourceId)sourceID)
                .Map(collection => new PageResponse<PostSyncActionSummary>(
                    PostSyncActionMap.ToSummaryDtos(collection.Paginate(pageRequest)),
                    collection.Count));
            if (!pageResult.IsSuccess)
            {
                // A failed load, such as an unknown source, is reported as not found, with the
                // repository's error text as the message.
                throw new NotFoundException($"{pageResult.Error}");
            }

            return pageResult.Value;
        }

        public IEnumerable<PostSyncActionDtoWithSourceDetails> GetAll()
        {
            GuardAuthorisation();
            var loadResult = _postSyncActionRepository.GetAll();
            if (loadResult.IsFailure)
            {
                // Unlike the paged read, a failure here is reported as a bad request rather than
                // as not found.
                throw new BadRequestException($"Post Sync Action fetching failed with exception: {loadResult.Error}");
            }

            return PostSyncActionMap.ToSourceDetailsDtos(loadResult.Value.ToList());
        }

        /// <summary>
        /// Removes several actions from one source and saves once. An ID that isn't in the source
        /// raises NotFoundException before anything is saved; GuardIds is not applied to this list.
        /// </summary>
        public void Delete(int sourceId, List<int> actionIds, string sessionId)
        {
            GuardAuthorisation();
            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            CSharpFunctionalExtensions.Result<SyncSource, Shared.Validation.MessageCollection> result = default;

            foreach (int actionId in actionIds)
            {
                // The index is looked up on the live collection on each pass, so earlier removals
                // in the same loop are already reflected.
                var index = parentSource.Actions.IndexOfId((PostSyncActionId)actionId);
                if (index == -1)
                {
                    throw new NotFoundException(typeof(PostSyncAction), actionId.ToString());
                }

                result = parentSource.RemoveAction(((NamedModelCollection<PostSyncAction>)parentSource.Actions)[index]);
                if (result.IsFailure)
                {
                    break;
                }
            }

            // A failed removal stops the loop, so its failure is carried on and nothing is saved;
            // otherwise the last Result holds parentSource with every removal.
            result = result.Bind(source => syncSources.UpdateSource(source))
                .Bind(sources => _syncSourceRepository.Save(sources[parentSource.ID]));

            // Logging happens before the failure check, so failed bulk deletes are recorded as
            // well as successful ones.
            LogResult(result, sessionId, "bulk deleted", "Bulk deleting");

            if (result.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action bulk deleting failed with exception: {result.Error}");
            }
        }

        /// <summary>
        /// Moves the action one position later in the source's ordering; Promote is the same with
        /// an offset of -1.
        /// </summary>
        public void Demote(int sourceId, int actionId, string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);
            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            var existingAction = GetExistingAction(parentSource, actionId);
            // The result of Move is not used; the source saved on the next line is parentSource
            // itself, without going through syncSources.UpdateSource as the delete and revert
            // paths do.
            parentSource.Actions.Move(existingAction, 1);
            var result = _syncSourceRepository.Save(parentSource);
            LogResult(result, sessionId, "demoted", "Demoting");
            if (result.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action demotion failed with exception: {result.Error}");
            }
        }

        public void Promote(int sourceId, int actionId, string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);
            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            var existingAction = GetExistingAction(parentSource, actionId);
            parentSource.Actions.Move(existingAction, -1);
            var result = _syncSourceRepository.Save(parentSource);
            LogResult(result, sessionId, "promoted", "Promoting");
            if (result.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action promotion failed with exception: {result.Error}");
            }
        }

        /// <summary>
        /// Only the source ID is guarded here because the action does not exist yet.
        /// </summary>
        public PostSyncActionDto Create(int sourceId, PostSyncActionCreateOrUpdateRequest dto, string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId);
            if (dto == null)
            {
                throw new BadRequestException("Creation request contained no Action information");
            }

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);

            // Staging sources are rejected before any creation work, so CreateForSource only ever
            // receives non-staging parents.
            if (parentSource.Type == SyncSourceType.Staging)
            {
                throw new BadRequestException("Post Sync Action parent source cannot be a Staging Source");
            }

            return CreateForSource(dto, syncSources, parentSource, _customPeriodTypeProvider, _viewColumnResolver, sessionId);
        }

        public PostSyncActionDto Get(int sourceId, int actionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);
            // Reads from the post-sync-action repository rather than from the loaded sync sources,
            // so any failure, including an unknown source or action, surfaces as
            // NotFoundException.
            var repositoryResult = _postSyncActionRepository.Get((SyncSourceId)sourceId, (PostSyncActionId)actionId);
            if (!repositoryResult.IsSuccess)
            {
                throw new NotFoundException($"{repositoryResult.Error}");
            }

            return PostSyncActionMap.ToDto(repositoryResult.Value, (SyncSourceId)sourceId);
        }

        public PostSyncActionDto Update(int sourceId, int actionId, PostSyncActionCreateOrUpdateRequest dto, string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);
            if (dto == null)
            {
                throw new BadRequestException("Updating request contained no Action information");
            }

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            // Resolving the existing action first means a missing action fails here, before
            // UpdateForSource is reached.
            var existingAction = GetExistingAction(parentSource, actionId);
            return UpdateForSource(dto, syncSources, parentSource, existingAction, _customPeriodTypeProvider, _viewColumnResolver, sessionId);
        }

        public void Delete(int sourceId, int actionId, string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);
            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            var existing = GetExistingAction(parentSource, actionId);
            // The TapError sits after UpdateSource and before Save, so errors from RemoveAction or
            // UpdateSource are passed to ThrowNotValidExceptionFunc, while a failing Save skips it
            // and reaches the BadRequestException below.
            CSharpFunctionalExtensions.Result<SyncSource, Shared.Validation.MessageCollection> result = parentSource.RemoveAction(existing)
                .Bind(source => syncSources.UpdateSource(source))
                .TapError(ThrowNotValidExceptionFunc(actionId.ToString()))
                .Bind(sources => _syncSourceRepository.Save(sources[parentSource.ID]));
            LogResult(result, sessionId, "deleted", "Deleting");

            if (result.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action deleting failed with exception: {result.Error}");
            }
        }


        #region ReadOnly


        public PostSyncActionDto GetPostSyncActionFromStagingItem(string targetSourceName, string targetItemName)
        {
            GuardAuthorisation();
            // Looks the action up by the source and item names, and the source ID used for the DTO
            // is taken from the returned value rather than from a parameter.
            var getResult = _postSyncActionRepository.GetPostSyncActionFromStagingItem((SyncSourceName)targetSourceName, (SyncItemName)targetItemName);
            if (!getResult.IsSuccess)
            {
                throw new NotFoundException($"{getResult.Error}");
            }
            var postSyncAction = PostSyncActionMap.ToDto((PostSyncAction)getResult.Value, getResult.Value.SyncSourceId);
            return postSyncAction;
        }

        #endregion ReadOnly

        #region Revert

        /// <summary>
        /// Restores the SQL stored in a history entry. The history is looked up by both its own ID
        /// and the action ID, so a history belonging to another action fails with
        /// NotFoundException.
        /// </summary>
        public PostSyncActionDto Revert(int sourceId, int actionId, int historyId, PostSyncActionRevertRequest dto, string sessionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId, historyId);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            var existingAction = GetExistingAction(parentSource, actionId);
            var history = _postSyncActionRepository.GetPostSyncActionHistory((PostSyncActionHistoryId)historyId, (PostSyncActionId)actionId);
            if (history.IsFailure)
            {
                throw new NotFoundException(typeof(PostSyncActionHistory), historyId.ToString());
            }

            // When the current SQL already matches the history, the current action is returned
            // without saving, logging or adding a history entry.
            if (existingAction.Sql.Equals(history.Value.Sql))
            {
                return PostSyncActionMap.ToDto(existingAction, parentSource.ID);
            }

            // One timestamp is shared by the new history entry and the action's modified time, so
            // the two always match.
            var modifiedOn = DateTime.UtcNow;
            // Guid.Parse throws FormatException if sessionId is not a valid GUID; the session
            // summary supplies both the attribution name and the requestor ID.
            var sessionSummary = _sessionSummaryProvider.GetForSessionId(Guid.Parse(sessionId));

            var newHistory = new PostSyncActionHistory(
                PostSyncActionHistoryId.None,
                history.Value.Sql,
                (AuthorisationUsername)sessionSummary.Attribution,
                (AuthorisationUserId)sessionSummary.AuthorisationRequestor.ID,
                dto.Comment,
                modifiedOn
            );

            // Only the SQL and modified time change; ID, name, enabled flag, execution job and
            // staging template are copied from the existing action. The history list holds just
            // the new entry, whose ID is PostSyncActionHistoryId.None.
            var updatedPostSyncAction = new PostSyncAction(
                existingAction.ID,
                existingAction.Name,
                existingAction.IsEnabled,
                history.Value.Sql,
                modifiedOn,
                existingAction.ExecutionJob,
                existingAction.StagingItemTemplate,
                new List<PostSyncActionHistory> { newHistory }
                );

            // Same chain as the single delete: errors before Save go through
            // ThrowNotValidExceptionFunc, and a Save failure becomes a BadRequestException below.
            CSharpFunctionalExtensions.Result<SyncSource, Shared.Validation.MessageCollection> result = parentSource.UpdateAction(updatedPostSyncAction)
                .Bind(source => syncSources.UpdateSource(source))
                .TapError(ThrowNotValidExceptionFunc(actionId.ToString()))
                .Bind(sources => _syncSourceRepository.Save(sources[parentSource.ID]));

            LogResult(result, sessionId, "reverted", "Reverting");

            if (result.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action reverting failed with exception: {result.Error}");
            }

            // The DTO is built from the in-memory updated action, not reloaded from the repository
            // after saving.
            return PostSyncActionMap.ToDto(updatedPostSyncAction, parentSource.ID);
        }

        #endregion Revert

        #region Logs

        public PageResponse<PostSyncActionLogDto> GetLogsForAction(int sourceId, int actionId, PageRequest pageRequest)
        {
            GuardAuthorisation();
            // The page request is checked before the IDs, so a request that is wrong in both ways
            // fails on the page request.
            GuardPageRequest(pageRequest);
            GuardIds(sourceId, actionId);
            var logPage = _postSyncActionRepository.GetLogPage((SyncSourceId)sourceId, (PostSyncActionId)actionId, pageRequest)
                .Map(pageResult => new PageResponse<PostSyncActionLogDto>(PostSyncActionMap.ToDtos(pageResult.Page), pageResult.TotalCount));
            if (!logPage.IsSuccess)
            {
                throw new NotFoundException($"{logPage.Error}");
            }

            return logPage.Value;
        }

        public void DeleteLogsForAction(int sourceId, int actionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);
            // Any failure from the repository, not only a missing action, is reported as not
            // found.
            var result = _postSyncActionRepository.DeleteLogs((SyncSourceId)sourceId, (PostSyncActionId)actionId);

            if (result.IsFailure)
            {
                throw new NotFoundException($"{result.Error}");
            }
        }

        #endregion Logs

        #region Histories

        public PageResponse<PostSyncActionHistoryDto> GetHistoriesForAction(int sourceId, int actionId, PageRequest pageRequest)
        {
            GuardAuthorisation();
            GuardPageRequest(pageRequest);
            GuardIds(sourceId, actionId);

            // Only a null SortColumn gets the default of newest first by modifiedOn. The caller's
            // PageRequest object is changed in place, and an empty string is left as it is.
            if (pageRequest.SortColumn == null)
            {
                pageRequest.SortColumn = "modifiedOn";
                pageRequest.SortDescending = true;
            }

            var historyPage = _postSyncActionRepository.GetHistoryPage((SyncSourceId)sourceId, (PostSyncActionId)actionId, pageRequest)
                .Map(pageResult => new PageResponse<PostSyncActionHistoryDto>(PostSyncActionMap.ToDtos(pageResult.Page), pageResult.TotalCount));
            if (!historyPage.IsSuccess)
            {
                throw new NotFoundException($"{historyPage.Error}");
            }

            return historyPage.Value;
        }

        #endregion Histories

        public IQueryPlan GetEstimatedQueryPlan(int sourceId, int actionId)
        {
            GuardAuthorisation();
            GuardIds(sourceId, actionId);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);
            var existingAction = GetExistingAction(parentSource, actionId);
            // Only actions with a staging item template can be planned; the SQL check after it
            // rejects null, empty or whitespace-only text before the planner is called.
            if (existingAction.StagingItemTemplate.HasNoValue)
            {
                throw new BadRequestException("Cannot estimate query plan for non-staging script");
            }

            if (String.IsNullOrWhiteSpace((string)existingAction.Sql))
            {
                throw new BadRequestException("SQL is empty");
            }

            try
            {
                return _queryPlanner.Plan((string)existingAction.Sql);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // Only System.Data.SqlClient.SqlException is turned into a bad request; any other
                // exception from the planner propagates unchanged.
                throw new BadRequestException("SQL Execution failed: " + ex.Message);
            }

        }

        public CSharpFunctionalExtensions.Result CreateViewForPostSyncAction(int sourceId, int actionId)
        {
            // Returns the Result to the caller instead of throwing; if the action lookup fails,
            // Bind short-circuits and GenerateView is not called.
            return _postSyncActionRepository.Get((SyncSourceId)sourceId, (PostSyncActionId)actionId)
                .Bind(action => _syncSourceRepository.GenerateView(action));
        }
    }
}
