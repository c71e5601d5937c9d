/*
 * Decides whether a build may start under deferred sync processing. It returns SyncPending in
 * three cases. The first is when any project item's source is in a syncing state that WebAPI did
 * not start. The second is when a processing task is running for any used source other than the
 * one that triggered the build. The third, for a source-triggered build, is when that source has a
 * "Pending" upload session ending before the latest build's end time. Otherwise it returns Ready.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.PreProcess;

namespace Dorlavex.Master.Contexts.Database
{
    internal class DeferredProcessingPreBuildStatusProvider : IPreBuildStatusProvider
    {
        private readonly IProcessingTaskInProgressDetector _processingTaskInProgressDetector;
        private readonly IBuildHistoryRepository _buildHistoryRepository;
        private readonly IDbSet<EFUploadSession> _uploadSessions;

        public DeferredProcessingPreBuildStatusProvider(IProcessingTaskInProgressDetector processingTaskInProgressDetector, IBuildHistoryRepository buildHistoryRepository, IDbSet<EFUploadSession> uploadSessions)
        {
            _processingTaskInProgressDetector = processingTaskInProgressDetector;
            _buildHistoryRepository = buildHistoryRepository;
            _uploadSessions = uploadSessions;
        }

        public PreBuildStatus GetPreBuildStatus(EFDatabase database, IEnumerable<DataPoolItem> projectItems, BuildRequestMetadata buildRequestMetadata)
        {
            if (IsNonWebApiSyncInProgress(projectItems))
            {
                return PreBuildStatus.SyncPending;
            }

            // The triggering source is excluded, so its own processing task does not block the
            // build. When BuildTriggerSourceID is null, no int equals it, so every used source is
            // kept. The HashSet drops duplicate source IDs.
            var sourceIDsUsed = new HashSet<int>(projectItems
                .Select(static item => item.SourceID)
                .Where(sourceID => sourceID != buildRequestMetadata.BuildTriggerSourceID));

            if (_processingTaskInProgressDetector.IsAnyProcessingTaskInProgress(sourceIDsUsed))
            {
                return PreBuildStatus.SyncPending;
            }

            if (buildRequestMetadata.BuildTriggerSourceID.HasValue)
            {
                var history = _buildHistoryRepository.GetBuildHistory(database.ID);
                // With no build history this falls back to default(DateTime), and no session ends
                // before that, so the first build never waits on this check.
                var latestBuildEndTime = history.Latest.Map(latest => latest.EndDateTimeUtc.DateTime).GetValueOrDefault();

                // This is evaluated as a query over the upload sessions set, limited to the
                // triggering source. The process flag must be exactly "Pending".
                var hasPendingDeltaUploadSession = _uploadSessions
                    .Any(session => session.SourceID == buildRequestMetadata.BuildTriggerSourceID &&
                                    session.ProcessFlag == "Pending" &&
                                    session.EndTime < latestBuildEndTime);

                if (hasPendingDeltaUploadSession)
                {
                    return PreBuildStatus.SyncPending;
                }
            }

            return PreBuildStatus.Ready;
        }

        private bool IsNonWebApiSyncInProgress(IEnumerable<DataPoolItem> itemsUsedByProject)
        {
            // Items whose sync was started by "WebAPI" never count here, whatever their status is.
            return itemsUsedByProject.Any(item => item.SyncInitiatedBy != "WebAPI" && Dorlavex.Constants.Sync.Constants.SourceStatuses.SyncingStates.Contains(item.SourceStatus));
        }
    }
}
