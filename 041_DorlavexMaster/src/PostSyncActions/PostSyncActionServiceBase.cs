/*
 * Adds shared helpers to the post sync action service base: turning a failed validation into a
 * BadRequestException, fetching a source that must exist, and logging an operation's outcome
 * against the caller's session.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.App;
using Dorlavex.Master.Logging;
using Dorlavex.Master.SyncSources;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.PostSyncActions
{
    public abstract partial class PostSyncActionServiceBase
    {
        // The fields, the constructor, GuardAuthorisation, GuardIds, GetSyncSources, GetParentSource and
        // GetExistingAction stand in PostSyncActionServiceBase.CreateAndUpdate.cs, whose versions the services call.

        protected void GuardValidation(MessageCollection validationResult)
        {
            // A valid result returns without building any message.
            if (validationResult.IsValid)
            {
                return;
            }

            string messageOut = "The model supplied is invalid.\r\n ";

            // Each section is added only when it has entries; an empty section adds a single
            // space, so the message names only the lists that exist.
            messageOut += validationResult.Warnings.Count > 0
                ? $"Warnings:\r\n - {validationResult.Warnings.ToFormattedArrayString()}\r\n "
                : " ";

            messageOut += validationResult.Messages.Count > 0
                ? $"Errors:\r\n - {validationResult.Messages.ToFormattedArrayString()}"
                : " ";

            throw new BadRequestException(messageOut);
        }

        protected SyncSource GetExistingSource(SyncSourceCollection syncSources, int sourceId)
        {
            // Checked with ContainsId first, so a missing id raises BadRequestException before the
            // indexer is used.
            if (!syncSources.ContainsId((SyncSourceId)sourceId))
            {
                throw new BadRequestException($"The Source with ID {sourceId} could not be found.");
            }

            return syncSources[(SyncSourceId)sourceId];
        }

        protected void LogResult<T>(Result<T, MessageCollection> result, string sessionId, string attempt,
            string success)
        {
            // Guid.Parse throws FormatException when the session id is not a GUID, before anything
            // is logged.
            var sessionSummary = _sessionSummaryProvider.GetForSessionId(System.Guid.Parse(sessionId));

            // Only success or failure is logged, with the attempt and success words chosen by the
            // caller, such as queued and Queued.
            PostSyncActionApplicationLogger.LogResult(attempt, success, result.IsSuccess, sessionSummary);
        }
    }
}
