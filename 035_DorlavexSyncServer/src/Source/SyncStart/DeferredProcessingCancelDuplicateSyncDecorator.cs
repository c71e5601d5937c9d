/*
 * Before a new sync starts for a source, cancels whatever is left of that source's latest session,
 * then passes the command on. A log still in Syncing is marked Canceled with an end time, and so
 * are its syncing item logs. When an upload session exists, only item logs whose item upload
 * session is still Open are canceled. The changed log is then pushed to the log sync API. Any
 * upload session not in an end state goes to the cancellation helper, whatever the log's status.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Source.SyncCancel;
using Shared.CQS;
using Shared.DateTimeProvider;
using System.Linq;

namespace Dorlavex.Sync.Server.Source.SyncStart
{
    public class DeferredProcessingCancelDuplicateSyncDecorator : ICommandHandler<SourceSyncStartCommand>
    {
        public DeferredProcessingCancelDuplicateSyncDecorator(
            ICommandHandler<SourceSyncStartCommand> decoratee,
            ISessionLogCache<EFSourceLog> sourceLogCache,
            IDeferredProcessingCancellationHelper deferredProcessingCancellationHelper,
            ILogSyncAPI logSyncAPI,
            IDateTimeProvider dateTimeProvider)
        {
            Decoratee = decoratee;
            SourceLogCache = sourceLogCache;
            DeferredProcessingCancellationHelper = deferredProcessingCancellationHelper;
            LogSyncAPI = logSyncAPI;
            DateTimeProvider = dateTimeProvider;
        }

        private ICommandHandler<SourceSyncStartCommand> Decoratee { get; }

        private ISessionLogCache<EFSourceLog> SourceLogCache { get; }

        private IDeferredProcessingCancellationHelper DeferredProcessingCancellationHelper { get; }

        private ILogSyncAPI LogSyncAPI { get; }

        private IDateTimeProvider DateTimeProvider { get; }

        public void Handle(SourceSyncStartCommand command)
        {
            CancelLastSessionIfEligible(command.SourceID);

            Decoratee.Handle(command);
        }

        private void CancelLastSessionIfEligible(int sourceID)
        {
            // Cancel the last sync, if we're still in the sync state. 
            // Assume that if we're in this state, then the last request to terminate has not been received (client has crashed)
            // Don't wait for the termination to be processed as otherwise we would introduce a race condition between
            // resolving the termination and uploading the item records for the new sync

            var lastSessionLog = SourceLogCache.GetLatestLogForEntity(sourceID);

            // No earlier session exists for this source, so there is nothing to cancel.
            if (lastSessionLog == null)
            {
                return;
            }

            var uploadSession = lastSessionLog.UploadSession;

            // An upload session already in an end state is left alone together with its log, even
            // if the log still reads Syncing.
            if (uploadSession != null && uploadSession.IsEndStated())
            {
                return;
            }

            var shouldTriggerLogSync = false;

            // One timestamp is shared by the session log, its item logs and the upload session
            // cancellation, so they all record the same end time.
            var cancelDateTime = DateTimeProvider.GetDateTimeUtcNow();

            if (lastSessionLog.Status == SessionLogStatus.Syncing.ToStorage())
            {
                lastSessionLog.Status = SessionLogStatus.Canceled.ToStorage();
                lastSessionLog.Message = "Canceled because another sync process has started.";
                lastSessionLog.EndDate = cancelDateTime;

                var itemLogs = lastSessionLog.ItemLogs.Where(il => il.Status == ItemLogStatus.Syncing.ToStorage());

                if (uploadSession != null)
                {
                    // The inner join keeps only item logs that have a matching Open item upload
                    // session. For example, if items 1 and 2 are syncing but only item 2 has an
                    // open upload session, only item 2 is canceled.
                    itemLogs = (from itemLog in itemLogs
                                join itemUploadSession in uploadSession.ItemUploadSessions.Where(itemSession => itemSession.Status == Status.Open.ToStorage())
                                    on itemLog.ID equals itemUploadSession.ItemLogID
                                select itemLog);
                }

                foreach (var itemLog in itemLogs)
                {
                    itemLog.Status = ItemLogStatus.Canceled.ToStorage();
                    itemLog.Message = "Canceled because another sync process has started.";
                    itemLog.EndDate = cancelDateTime;
                }

                shouldTriggerLogSync = true;
            }

            if (uploadSession != null)
            {
                DeferredProcessingCancellationHelper.MarkSessionAsCancelled(lastSessionLog.UploadSession, cancelDateTime);
            }

            if (shouldTriggerLogSync)
            {
                // Built from the already-updated log, so the pushed record carries the Canceled
                // status, message and end date.
                LogSyncAPI.Create(LogSync.CreateFrom(lastSessionLog));
            }
        }
    }
}
