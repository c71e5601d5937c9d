/*
 * Closes a source's current sync session. It reads one UTC timestamp, loads the source (throwing
 * if absent) and resolves the source log through the read-only repository. A failed result becomes
 * OpenSessionNotFoundException. In RetainPendingTasks mode only, the source's status is
 * recomputed. The source's LastUpdated and the log's end date, warning count and status are always
 * set. Changes are made on tracked entities and are not saved here.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Sync.Server.Source.SyncEnd
{
    public class SyncEndCommandHandler : ICommandHandler<SyncEndCommand>
    {
        public SyncEndCommandHandler(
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

        public void Handle(SyncEndCommand command)
        {
            // Read once so LastUpdated and EndDate get the same instant.
            var timestamp = this.DateTimeProvider.GetDateTimeUtcNow();

            var sourceID = command.SourceID;
            var sourceLogMaybe = command.SourceLogID;

            var source = this.Sources.FindOrThrowNotFound(sourceID);

            var sourceLogResult = this.SourceLogReadOnlyRepository.GetSpecifiedLogOrGetLatestWithValidation(
                sourceLogMaybe, sourceID, $"No open {nameof(EFSourceLog)} can be found for Source ID: {sourceID}, SourceLog ID: {sourceLogMaybe}.");

            if (sourceLogResult.IsFailure)
            {
                throw new Exceptions.OpenSessionNotFoundException(sourceLogResult.Error);
            }

            var sourceLog = sourceLogResult.Value;
            // In other modes the source's Status and SyncInitiatedBy keep their current values.
            if (command.Mode == TerminationMode.RetainPendingTasks)
            {
                this.UpdateSourceStatus(source, sourceLog);
            }

            this.UpdateSourceLastUpdated(source, timestamp);
            this.UpdateSourceLog(sourceLog, timestamp);
        }

        private void UpdateSourceLog(EFSourceLog sourceLog, DateTime terminationTime)
        {
            sourceLog.EndDate = terminationTime;

            sourceLog.UpdateWarningCountFromItemLogs();
            this.UpdateStatusFromItemLogs(sourceLog);
        }

        private void UpdateSourceLastUpdated(EFSource source, DateTime terminationTime)
        {
            source.LastUpdated = terminationTime;
        }

        private void UpdateSourceStatus(EFSource source, EFSourceLog sourceLog)
        {
            // Same test as the log status below: any Failed item log makes the source Failed,
            // otherwise it becomes Available; SyncInitiatedBy is cleared in both cases.
            var itemFailed = sourceLog.ItemLogs.Any(i => i.Status == "Failed");

            source.Status = itemFailed ? "Failed" : "Available";
            source.SyncInitiatedBy = null;
        }

        private void UpdateStatusFromItemLogs(EFSourceLog sourceLog)
        {
            var itemFailedList = sourceLog.ItemLogs.Where(il => il.Status == "Failed");

            // Finished is set first and overwritten on failure. Example: item logs for Orders and
            // Prices Failed plus one other give Failed with the message The following items had
            // errors: Orders, Prices.
            sourceLog.Status = "Finished";
            if (itemFailedList.Any())
            {
                sourceLog.Status = "Failed";
                sourceLog.Message = "The following items had errors: " + string.Join(", ", itemFailedList.Select(il => il.Item.Name));
            }
        }
    }
}
