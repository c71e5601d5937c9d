using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.App;
using Dorlavex.Master.Logging;
using Dorlavex.Master.PostSyncActions.Execution;
using Dorlavex.Master.SyncSources;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// Shared guards and lookups for the post sync action services. Each of them throws
    /// BadRequestException, so callers can rely on a valid source and action once they return.
    /// </summary>
    public abstract class PostSyncActionServiceBase
    {
        private readonly IAuthorisationRequestor _authorisationRequestor;
        private readonly ISyncSourceRepository _syncSourceRepository;
        private readonly ISessionSummaryProvider _sessionSummaryProvider;

        protected PostSyncActionServiceBase(IAuthorisationRequestor authorisationRequestor, ISyncSourceRepository syncSourceRepository, ISessionSummaryProvider sessionSummaryProvider)
        {
            _authorisationRequestor = authorisationRequestor;
            _syncSourceRepository = syncSourceRepository;
            _sessionSummaryProvider = sessionSummaryProvider;
        }

        protected void GuardAuthorisation()
        {
            _authorisationRequestor.RequestAuthorisation(PermissionIdentifiers.ManageSource);
        }

        /// <summary>
        /// Only negative values are rejected, so zero passes even though the messages say the ID
        /// must be greater than zero. Null optional IDs are not checked.
        /// </summary>
        protected void GuardIds(int syncSourceId, int? postSyncActionId = null, int? pageToken = null)
        {
            if (syncSourceId < 0)
            {
                throw new BadRequestException("Sync Source ID must be greater than zero.");
            }

            if (postSyncActionId.HasValue && postSyncActionId < 0)
            {
                throw new BadRequestException("Post Sync Action ID must be greater than zero.");
            }

            if (pageToken.HasValue && pageToken < 0)
            {
                throw new BadRequestException("Page Token must be greater than zero.");
            }
        }

        protected void GuardValidation(MessageCollection validationResult)
        {
            if (validationResult.IsValid)
            {
                return;
            }

            // Builds a single message with a Warnings section and an Errors section. A section is
            // replaced by a space when its list is empty.
            string messageOut = "The model supplied is invalid.\r\n ";

            messageOut += validationResult.Warnings.Count > 0
                ? $"Warnings:\r\n - {validationResult.Warnings.ToFormattedArrayString()}\r\n "
                : " ";

            messageOut += validationResult.Messages.Count > 0
                ? $"Errors:\r\n - {validationResult.Messages.ToFormattedArrayString()}"
                : " ";

            throw new BadRequestException(messageOut);
        }

        protected SyncSourceCollection GetSyncSources()
        {
            var sources = _syncSourceRepository.GetCollection();

            if (sources.IsFailure)
            {
                throw new BadRequestException(
                    $"Post Sync Action retrieving Sync Sources failed with exception: {sources.Error}");
            }

            return sources.Value;
        }

        /// <summary>
        /// Does the same as GetExistingSource.
        /// </summary>
        protected SyncSource GetParentSource(SyncSourceCollection sources, int sourceId)
        {
            if (!sources.HasSource(sourceId))
            {
                throw new BadRequestException($"The Source with ID {sourceId} could not be found.");
            }

            return sources[sourceId];
        }

        protected PostSyncAction GetExistingAction(SyncSource source, int actionId)
        {
            if (!source.Actions.HasAction(actionId))
            {
                throw new BadRequestException(
                    $"The Action with ID {actionId} from Source ID {source.ID} could not be found.");
            }

            return source.Actions[actionId];
        }

        protected SyncSource GetExistingSource(SyncSourceCollection syncSources, int sourceId)
        {
            if (!syncSources.HasSource(sourceId))
            {
                throw new BadRequestException($"The Source with ID {sourceId} could not be found.");
            }

            return syncSources[sourceId];
        }

        /// <summary>
        /// Only success or failure is logged, along with the session summary. The failure detail is
        /// not part of this log entry.
        /// </summary>
        protected void LogResult<T>(Result<T, MessageCollection> result, string sessionId, string attempt,
            string success)
        {
            var sessionSummary = _sessionSummaryProvider.GetSessionSummary(sessionId);

            PostSyncActionApplicationLogger.LogResult(attempt, success, result.IsSuccess, sessionSummary);
        }
    }
}
