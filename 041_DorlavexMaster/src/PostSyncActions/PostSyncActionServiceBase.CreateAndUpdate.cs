/*
 * Shared plumbing for post-sync action services: guards that check the caller's rights, paging and
 * ID values, loaders that fetch the sync source collection and pick out a source and an action,
 * and the create and update flows. A create or update maps the request to a model, adds or
 * replaces it in the parent source, swaps that source into the collection and saves only the
 * parent source. The outcome is then logged against the caller's session. Callers run the guards
 * first, then GetSyncSources, GetParentSource and, for updates, GetExistingAction, and pass those
 * results into CreateForSource or UpdateForSource.
 */
using CSharpFunctionalExtensions;
using NLog;
using Dorlavex.ETL;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.App;
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Master.SyncSources;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Dorlavex.Master.PostSyncActions
{
    public partial class PostSyncActionServiceBase
    {
        private readonly IAuthorisationRequestor _authorisationRequestor;
        private readonly ISyncSourceRepository _syncSourceRepository;
        private readonly ISessionSummaryProvider _sessionSummaryProvider;

        /// <summary>
        /// NLog logger for this class, used by LogSuccess, LogFailure and the enable-status message
        /// in UpdateForSource.
        /// </summary>
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected PostSyncActionServiceBase(
            IAuthorisationRequestor authorisationRequestor,
            ISyncSourceRepository syncSourceRepository,
            ISessionSummaryProvider sessionSummaryProvider)
        {
            _authorisationRequestor = authorisationRequestor;
            _syncSourceRepository = syncSourceRepository;
            _sessionSummaryProvider = sessionSummaryProvider;
        }
        /// <summary>
        /// Only a super user gets past this check; everyone else gets NotAuthorisedException before
        /// any data is loaded.
        /// </summary>
        protected void GuardAuthorisation()
        {
            if (!_authorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException("You are not authorised to edit post-sync tasks.");
            }
        }
        protected void GuardPageRequest(PageRequest pageRequest)
        {
            if (pageRequest == null)
            {
                throw new BadRequestException("Pagination parameters (skip and take) are missing.");
            }
            // Zero is allowed for both values, so skip 0 and take 0 pass; only negative values are
            // rejected.
            if (pageRequest.Skip < 0 || pageRequest.Take < 0)
            {
                throw new BadRequestException("Pagination parameters (skip and take) must both be non-negative numbers.");
            }
        }
        /// <summary>
        /// Each cast runs the value object's validation, which throws Vogen's
        /// ValueObjectValidationException for a value it rejects. The loop turns the first such
        /// failure into BadRequestException, so a bad source ID is reported before a bad action or
        /// history ID.
        /// </summary>
        protected void GuardIds(int sourceId, int? actionId = null, int? historyId = null)
        {
            Action mustBeValidSyncSourceIdFunc = () =>
            {
                // The cast's result is thrown away; only its validation matters.
                var _ = (SyncSourceId)sourceId;
            };
            Action mustBeValidPostSyncActionIdFunc = () =>
            {
                // A null actionId or historyId skips its check, so callers pass only the IDs their
                // request has.
                if (actionId.HasValue)
                {
                    var _ = (PostSyncActionId)actionId.Value;
                }
            };
            Action mustBeValidPostSyncActionHistoryIdFunc = () =>
            {
                if (historyId.HasValue)
                {
                    var _ = (Dorlavex.Master.PostSyncActions.PostSyncActionHistories.PostSyncActionHistoryId)historyId.Value;
                }
            };

            List<Action> mustBeAValidId = new List<Action>()
            {
                mustBeValidSyncSourceIdFunc,
                mustBeValidPostSyncActionIdFunc,
                mustBeValidPostSyncActionHistoryIdFunc
            };

            foreach (var voTest in mustBeAValidId)
            {
                try
                {
                    voTest();
                }
                catch (Vogen.ValueObjectValidationException ex)
                {
                    // The message may be null; the empty-string fallback keeps the
                    // BadRequestException text defined.
                    throw new BadRequestException(ex.Message ?? "");
                }
            }
        }
        protected SyncSourceCollection GetSyncSources()
        {
            var syncSourcesResult = _syncSourceRepository.GetCollection();

            // A failed repository load is reported as NotFoundException, carrying the repository's
            // error text.
            if (syncSourcesResult.IsFailure)
            {
                throw new NotFoundException($"Sync Source loading failed with exception: {syncSourcesResult.Error}.");
            }

            return syncSourcesResult.Value;
        }
        protected SyncSource GetParentSource(SyncSourceCollection syncSources, int sourceId)
        {
            // The cast validates sourceId again, so run GuardIds first to turn an invalid value
            // into BadRequestException. A source that is not in the collection comes back as null
            // and becomes NotFoundException.
            var parentSource = syncSources[(SyncSourceId)sourceId];
            if (parentSource == null)
            {
                throw new NotFoundException(typeof(SyncSource), sourceId.ToString());
            }

            return parentSource;
        }
        protected PostSyncAction GetExistingAction(SyncSource parentSource, int actionId)
        {
            // This follows the same pattern as GetParentSource: a null from the action indexer
            // means the ID is not in this source.
            var existingAction = parentSource.Actions[(PostSyncActionId)actionId];

            if (existingAction == null)
            {
                throw new NotFoundException(typeof(PostSyncAction), actionId.ToString());
            }

            return existingAction;
        }
        protected PostSyncActionDto CreateForSource(PostSyncActionCreateOrUpdateRequest dto, SyncSourceCollection syncSources, SyncSource parentSource, ICustomPeriodTypeProvider customPeriodTypeProvider, IViewColumnResolver viewColumnResolver, string sessionId)
        {
            // Guid.Parse throws FormatException when sessionId is not a GUID string, before
            // anything is mapped.
            var session = _sessionSummaryProvider.GetForSessionId(Guid.Parse(sessionId));

            // Passing null as the existing action makes ToModel build a new action. A failure from
            // mapping, AddAction or UpdateSource reaches TapError, which throws NotValidException
            // at once, so Save never runs. Only a failed Save carries on as a failure into
            // LogResult and the BadRequestException below.
            var createResult = dto
                .ToModel(session, syncSources, customPeriodTypeProvider, viewColumnResolver, null)
                .Bind(action => parentSource.AddAction(action))
                .Bind(source => syncSources.UpdateSource(source))
                .TapError(ThrowNotValidExceptionFunc())
                .Bind(sources => _syncSourceRepository.Save(sources[parentSource.ID]));
            LogResult(createResult, sessionId, "created", "Creating");

            if (createResult.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action creation failed with exception: {createResult.Error}");
            }

            // The action is read back by the requested name from the source that Save returned, so
            // the DTO shows what was stored.
            var createdAction = createResult.Value.Actions[(PostSyncActionName)dto.Name];
            return PostSyncActionMap.ToDto(createdAction, parentSource.ID);
        }
        protected PostSyncActionDto UpdateForSource(PostSyncActionCreateOrUpdateRequest dto, SyncSourceCollection syncSources, SyncSource parentSource, PostSyncAction existingAction, ICustomPeriodTypeProvider customPeriodTypeProvider, IViewColumnResolver viewColumnResolver, string sessionId)
        {
            var session = _sessionSummaryProvider.GetForSessionId(Guid.Parse(sessionId));

            // This is the same chain as CreateForSource, except that ToModel gets the existing
            // action and validation failures are tagged with its ID.
            var updateResult = dto
                .ToModel(session, syncSources, customPeriodTypeProvider, viewColumnResolver, existingAction)
                .Bind(action => parentSource.UpdateAction(action))
                .Bind(source => syncSources.UpdateSource(source))
                .TapError(ThrowNotValidExceptionFunc(existingAction.ID.ToString()))
                .Bind(sources => _syncSourceRepository.Save(sources[parentSource.ID]));
            LogResult(updateResult, sessionId, "updated", "Updating");

            if (updateResult.IsFailure)
            {
                throw new BadRequestException($"Post Sync Action updating failed with exception: {updateResult.Error}");
            }

            var updatedAction = updateResult.Value.Actions[(PostSyncActionName)dto.Name];
            // The stored action and the saved one are compared; a change in enable state is logged
            // with the caller's username only when the two differ.
            if (existingAction.IsEnabled != updatedAction.IsEnabled) 
            {
                Logger.Info("User {username} has changed the enable status of post-sync action {postSyncAction.id} to {postSyncAction.isEnabled}", _authorisationRequestor.Username, updatedAction.ID, updatedAction.IsEnabled);
            }
            
            return PostSyncActionMap.ToDto(updatedAction, parentSource.ID);
        }
        private void LogSuccess(string sessionId, string requestType)
        {
            // The session is fetched again from the session ID; a missing subdomain is logged as
            // null.
            var session = _sessionSummaryProvider.GetForSessionId(Guid.Parse(sessionId));

            Logger.Info("User {username} has {requestType} a Post-sync Action for {organisation.guid} with subdomain '{subdomain}'.",
                 session.Attribution, requestType, session.Organisation.ID, session.Organisation.Subdomain.GetValueOrDefault((Subdomain)null));
        }
        private void LogFailure(MessageCollection mc, string sessionId, string requestType)
        {
            var session = _sessionSummaryProvider.GetForSessionId(Guid.Parse(sessionId));

            // Failures are logged at Info level, like successes, with the message collection as
            // the detail.
            Logger.Info("{requestType} of Post-sync Action for {organisation.guid} with subdomain '{subdomain}' has failed with message: {messageCollection}.",
                requestType, session.Organisation.ID, session.Organisation.Subdomain.GetValueOrDefault((Subdomain)null), mc);
        }
        /// <summary>
        /// The result is returned unchanged, because Tap and TapError only add logging. A success
        /// is logged with the past-tense word ("created") and a failure with the gerund
        /// ("Creating").
        /// </summary>
        protected Result<SyncSource, MessageCollection> LogResult(Result<SyncSource, MessageCollection> result, string sessionId, string successRequestType, string failureRequestType)
        {
            return result
                .Tap(() => LogSuccess(sessionId, successRequestType))
                .TapError(mc => LogFailure(mc, sessionId, failureRequestType));
        }
        /// <summary>
        /// The default empty id serves creation, where no action ID exists yet; updates pass the
        /// existing action's ID.
        /// </summary>
        protected static Action<MessageCollection> ThrowNotValidExceptionFunc(string id = "")
        {
            return messageCollection => throw new NotValidException("PostSyncAction", id, messageCollection.Messages);
        }
    }
}
