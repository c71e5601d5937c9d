/*
 * Records a failed source sync. It reads one UTC timestamp, loads the source and resolves the
 * source log, throwing OpenSessionNotFoundException when no log is found. The log is marked Failed
 * with the command's message and end time, and item logs whose item is queued or syncing are
 * canceled. In RetainPendingTasks mode the source is also marked Failed, its SyncInitiatedBy is
 * cleared, and its queued or syncing items are canceled.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Sync.Server.Source.SyncFail
{
    public class SyncFailCommandHandler : ICommandHandler<SyncFailCommand>
    {
        public SyncFailCommandHandler(
            IDbSet<EFSource> sources,
            ISessionLogReadOnlyRepository<EFSourceLog> sourceLogReadOnlyRepository,
            IDateTimeProvider dateTimeProvider)
        {
            this.Sources = sources;
            this.SourceLogReadOnlyRepository = sourceLogReadOnlyRepository;
            this.DateTimeProvider = dateTimeProvider;
        }

        private IDbSet<EFSource> Sources { get; }

        private ISessionLogReadOnlyRepository<EFSourceLog> SourceLogReadOnlyRepository { get; }

        private IDateTimeProvider DateTimeProvider { get; }

        public void Handle(SyncFailCommand command)
        {
            var timestamp = this.DateTimeProvider.GetDateTimeUtcNow();

            var sourceID = command.SourceID;
            var sourceLogMaybe = command.SourceLogID;

            var source = this.Sources.FindOrThrowNotFound(sourceID);

            // The error text carries the command's message, so it survives when the command is
            // aborted.
            var sourceLogResult = this.SourceLogReadOnlyRepository.GetSpecifiedLogOrGetLatestWithValidation(
                sourceLogMaybe,
                sourceID,
                $"No open {nameof(EFSourceLog)} can be found for Source ID: {sourceID}, SourceLog ID: {sourceLogMaybe}.\n" +
                $"SyncFailCommand with following Message is aborted.\n" +
                $"{command.Message}");

            if (sourceLogResult.IsFailure)
            {
                throw new Exceptions.OpenSessionNotFoundException(sourceLogResult.Error);
            }

            // The log goes first: it picks the item logs to cancel by their items' statuses,
            // which UpdateSource then changes.
            this.UpdateSourceLog(sourceLogResult.Value, command.Message, timestamp);

            // Other modes leave the source and its items untouched; only the log records the
            // failure.
            if (command.Mode == TerminationMode.RetainPendingTasks)
            {
                this.UpdateSource(source);
            }
        }

        private void UpdateSourceLog(EFSourceLog sourceLog, string message, DateTime terminationTime)
        {
            sourceLog.EndDate = terminationTime;
            sourceLog.Message = message;
            sourceLog.Status = "Failed";

            foreach (var itemLog in sourceLog.ItemLogs)
            {
                // Item logs whose items are in any other state keep their status and message.
                if (Constants.Sync.Constants.ItemStatuses.QUEUED_OR_SYNCING.Contains(itemLog.Item.Status))
                {
                    itemLog.Message = "Source sync has failed.";
                    itemLog.Status = "Canceled";
                }
            }

            // Recounted after the cancellations so the count is based on the updated item log
            // statuses.
            sourceLog.UpdateWarningCountFromItemLogs();
        }

        private void UpdateSource(EFSource source)
        {
            source.Status = "Failed";
            source.SyncInitiatedBy = null;

            foreach (var item in source.Items)
            {
                if (Constants.Sync.Constants.ItemStatuses.QUEUED_OR_SYNCING.Contains(item.Status))
                {
                    // Only the status changes; items in other states keep theirs.
                    item.Status = "Canceled";
                }
            }
        }
    }
}
