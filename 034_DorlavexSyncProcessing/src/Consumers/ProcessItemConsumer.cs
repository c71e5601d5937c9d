using CSharpFunctionalExtensions;
using MassTransit;
using NLog;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Item.ProcessItemCommand;
using Dorlavex.Sync.Processing.PreProcess;
using Dorlavex.Sync.Processing.Scheduling;
using Dorlavex.Sync.Processing.Util;
using Dorlavex.Sync.Server;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.EF.Transactions;
using Shared.Transactions;
using System;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable SA1600 // There's no way this could ever get documented.

namespace Dorlavex.Sync.Processing.Consumers
{
    /// <summary>
    /// Runs one item processing task. Under the item lock it checks eligibility and records the
    /// outcome. It then processes outside the lock with a heartbeat and reports completion to the
    /// coordination queue.
    /// </summary>
    internal class ProcessItemConsumer : IMessageConsumer<ProcessItem>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ProcessItemConsumer(
            ISynchronisationFactory synchronisationFactory,
            IPreProcessingCheckFactory preProcessingCheckFactory,
            IDateTimeProvider dateTimeProvider,
            IQueueConfiguration queueConfiguration,
            LockNameRegistry lockNameRegistry,
            IDelayedMessageScheduler messageScheduler,
            ISyncEntities syncEntities,
            ICommandHandler<ProcessSyncClientItemCommand> processItemCommandHandler,
            IDatabaseBuildingForEntityDetector<EFItem> databaseIsBuildingForSyncItemDetector,
            IProcessingTaskHeartbeatFactory heartbeatFactory)
        {
            SynchronisationFactory = synchronisationFactory;
            PreProcessingCheckFactory = preProcessingCheckFactory;
            DateTimeProvider = dateTimeProvider;
            QueueConfiguration = queueConfiguration;
            LockNameRegistry = lockNameRegistry;
            MessageScheduler = messageScheduler;
            SyncEntities = syncEntities;
            ProcessItemCommandHandler = processItemCommandHandler;
            DatabaseIsBuildingForSyncItemDetector = databaseIsBuildingForSyncItemDetector;
            HeartbeatFactory = heartbeatFactory;
        }

        private ISynchronisationFactory SynchronisationFactory { get; }
        private IPreProcessingCheckFactory PreProcessingCheckFactory { get; }
        private IDateTimeProvider DateTimeProvider { get; }
        private IQueueConfiguration QueueConfiguration { get; }
        private LockNameRegistry LockNameRegistry { get; }
        private IDelayedMessageScheduler MessageScheduler { get; }
        private ISyncEntities SyncEntities { get; }
        private ICommandHandler<ProcessSyncClientItemCommand> ProcessItemCommandHandler { get; }
        private IDatabaseBuildingForEntityDetector<EFItem> DatabaseIsBuildingForSyncItemDetector { get; }
        private IProcessingTaskHeartbeatFactory HeartbeatFactory { get; }

        public async Task Consume(ProcessItem message, ConsumeContext consumeContext)
        {
            // Acquire synchronisation lock.
            // We do this before pre-processing check as a paranoid/defensive
            // measure to guard against there being multiple ProcessItem tasks
            // executing at once. Pre-processing check should have caught this
            // and prevented this execution early but we lock anyway just in
            // case.
            ISynchronisation synchronisation = TimingUtils.Time(Logger, () =>
                SynchronisationFactory.Create(SyncEntities, LockNameRegistry.GetForItem(message.EntityID)),
                "Acquired synchronisation lock for item.");
            // Declared outside the using block because the entity is needed after the lock is
            // released, for the heartbeat, the command and the reload.
            EFItemProcessingTask itemProcessingTask;

            using (synchronisation)
            {
                // Check not aborting or something weird.
                // Calculate actual retry attempt ourselves because MassTransit
                // gets slow as heck executing GetRetryAttempt when at retry
                // limit.
                int actualRetryAttempt = consumeContext.GetRetryAttempt() + 1;
                // The check result decides the branch below. The retry attempt is passed in so the
                // check can take retries into account.
                PreProcessingCheckResult checkResult = PreProcessingCheckFactory
                    .CreateForItem(
                        SyncEntities.EFItems,
                        SyncEntities.ItemProcessingTasks,
                        DatabaseIsBuildingForSyncItemDetector,
                        DateTimeProvider)
                    .GetResult(message, actualRetryAttempt);

                // Fetched after the check so that every branch below sees the row as it stands
                // under the lock.
                itemProcessingTask = TimingUtils.Time(Logger,
                    () => SyncEntities.ItemProcessingTasks.Find(message.TaskID),
                    "Fetched item processing task entity.");

                if (checkResult.ResultCode == PreProcessingCheckResultCode.TaskInNonProcessableStatus_Abort)
                {
                    return;
                }
                else if (checkResult.ResultCode == PreProcessingCheckResultCode.UploadSessionProcessingTerminated_AbortWithCancel)
                {
                    // User aborted upload, suspended processing task for this
                    // upload session.

                    // We suspend the processing task for the entire upload session
                    // when an abort occurs so if we get to this point with a
                    // Cancelling task, then something has gone amiss - we've been
                    // told to cancel, and there shouldn't be any pending item
                    // processing tasks... but there are?

                    // We mark the processing task as cancelled, abort the message
                    // as we shouldn't allow message to automatically retry, then
                    // return.
                    itemProcessingTask.SetToCancelled();

                    // The cancel state is saved while the lock is still held. After the return, no
                    // message is scheduled, so nothing restarts this task.
                    SyncEntities.SaveChanges();

                    // Release synchronisation lock.
                    TimingUtils.Time(Logger, synchronisation.Complete, "Released synchronisation lock for item.");
                    // No reply is sent to the coordination queue on this path.
                    return;
                }
                else if (checkResult.ResultCode is PreProcessingCheckResultCode.RelatedDatabaseBuildInProgress_CannotProcessYet
                    || checkResult.ResultCode is PreProcessingCheckResultCode.UploadSessionNotReadyForProcessing_CannotProcessYet)
                {
                    // These cases are retry-worthy: We return a message to the
                    // process coordination queue to RETRY kicking off our processor.

                    UnableToProcessReason reason = checkResult.ResultCode == PreProcessingCheckResultCode.RelatedDatabaseBuildInProgress_CannotProcessYet
                        ? UnableToProcessReason.RelatedDatabaseBuildInProgress
                        : UnableToProcessReason.UploadSessionNotReadyForProcessing;
                    // The coordination queue gets both the reason code and the check's own
                    // message, so it can decide when to retry.
                    ItemUnableToProcess unableToProcessMessage = new ItemUnableToProcess(
                        message.EntityID,
                        message.TaskID,
                        message.Subdomain,
                        message.CorrelationId,
                        reason,
                        checkResult.Message);

                    // Sent with no delay; any delay before retrying is left to the coordination
                    // queue. Returning without Complete leaves the lock to its disposal.
                    await MessageScheduler
                        .ScheduleSend(
                            consumeContext,
                            QueueConfiguration.ProcessingCoordinationQueueUri,
                            DelayedMessageScheduler.NO_DELAY,
                            unableToProcessMessage,
                            consumeContext.CancellationToken)
                        .ConfigureAwait(false);
                    // The task row is not changed here, so it keeps its current status for the
                    // next attempt.
                    return;
                }
                else if (checkResult.ResultCode == PreProcessingCheckResultCode.TaskAlreadyProcessing_LikelyDuplicate)
                {
                    // Another instance of this processor possibly got booted
                    // off execution. Send a new ProcessItem message for a later
                    // date to restart it.

                    await MessageScheduler
                        .ScheduleSend(
                            consumeContext,
                            QueueConfiguration.ItemProcessingQueueUri,
                            ProcessingTaskHeartbeatFactory.DEFAULT_UPDATE_INTERVAL,
                            message,
                            consumeContext.CancellationToken)
                        .ConfigureAwait(false);
                    // The message is resent to this same queue after one heartbeat interval. If
                    // the other run is still alive by then, its heartbeat should show it, and the
                    // check can tell the two apart.
                    return;
                }
                else
                {
                    // Begin processing, and all done.
                    // Should occur almost all the time.
                    itemProcessingTask.Status = "Processing";
                    // The heartbeat baseline is set from the same clock that the eligibility check
                    // and the heartbeat use.
                    itemProcessingTask.LastHeartbeat = DateTimeProvider.GetDateTimeUtcNow();
                    // The start time is copied from LastHeartbeat, so both hold exactly the same
                    // instant.
                    itemProcessingTask.ProcessingStartTime = itemProcessingTask.LastHeartbeat;
                    // The item's status is set together with the task's in the same SaveChanges,
                    // so both change to "Processing" in one save.
                    SyncEntities.EFItems.Find(itemProcessingTask.ItemID).Status = "Processing";

                    // Must be saved before the lock is released. Otherwise a concurrent
                    // ProcessItem could pass the check before "Processing" is visible.
                    SyncEntities.SaveChanges();

                    // Release synchronisation lock early.
                    TimingUtils.Time(Logger, synchronisation.Complete, "Released synchronisation lock for item.");
                }
            }

            // No lock on heartbeat and processing as that could take hours
            // and other ProcessItem tasks will be correctly waiting for
            // us to be done.

            // Start heartbeat and begin processing.
            using (ItemProcessingTaskHeartbeat heartbeat = HeartbeatFactory.CreateItemProcessingTaskHeartbeat(itemProcessingTask))
            {
                // Begin processing.
                await Task.Run(() => ProcessItemCommandHandler.Handle(new ProcessSyncClientItemCommand(
                    itemProcessingTask.ItemID,
                    itemProcessingTask.ItemUploadSession.PartsVersion,
                    Maybe.None)));
            }

            // Hopefully, it worked - double-check the item task is still
            // processing.
            SyncEntities.WrappedEntry(itemProcessingTask).Reload();

            // The reload picks up changes made elsewhere while processing ran, for example a
            // cancel. In that case no completion is sent.
            if (itemProcessingTask.Status != "Processing")
            {
                // Throwing here ends Consume without sending ItemProcessingCompleted.
                throw new System.InvalidOperationException(
                    "After processing completed expected entity to still be in state" +
                    $" Processing, but was {itemProcessingTask.Status}.");
            }

            // And send completion message to complete processing.

            ItemProcessingCompleted completedMessage = new ItemProcessingCompleted(
                message.EntityID,
                message.TaskID,
                message.Subdomain,
                message.CorrelationId,
                DateTimeProvider.GetDateTimeUtcNow());

            // The completion time is taken only after the command has returned, the heartbeat has
            // been disposed and the status has been confirmed.
            await MessageScheduler
                .ScheduleSend(
                    consumeContext,
                    QueueConfiguration.ProcessingCoordinationQueueUri,
                    DelayedMessageScheduler.NO_DELAY,
                    completedMessage,
                    consumeContext.CancellationToken)
                .ConfigureAwait(false);
        }
    }
}
#pragma warning restore SA1600 // Elements should be documented
