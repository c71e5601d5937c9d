/*
 * Coordinators that react to item processing results. The completed handler first marks the item
 * task complete and saves. Then, holding a synchronisation keyed to the upload session, it
 * enqueues source processing only when the session is complete, is not forced to terminate, has no
 * source task yet and has all item tasks completed. After the lock block it advances the ordered
 * processing pointer for the source. It then sends an item sync end command if the item log has
 * not terminated, and finally asks the failure evaluator to try failing the upload session.
 */
namespace Dorlavex.Sync.Processing.Coordination.Items
{
using CSharpFunctionalExtensions;
using Entities;
using Processing.Contracts;
using Processing.Endpoints;
using Server;
using Server.Item.SyncEnd;
using Server.UploadSession;
using Shared.CQS;
using Shared.EF.Transactions;
using System.Threading.Tasks;
using Util;
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Constants.Sync;
using static Util.TimingUtils;
using NLog;

internal class ItemProcessingCompletedCoordinator : IMessageConsumer<ItemProcessingCompleted>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public ItemProcessingCompletedCoordinator(
        ISyncEntities syncEntities, 
        ICommandHandler<ItemSyncEndCommand> syncEndCommandHandler,
        IQueueFacade queueFacade,
        ISynchronisationFactory synchronisationFactory, 
        IItemCoordinationLoggingHelper itemCoordinationLoggingHelper,
        LockNameRegistry lockNameRegistry,
        IOrderedProcessingPointer orderedProcessingPointer,
        ISourceSessionFailureEvaluator sourceSessionFailureEvaluator)
    {
        SyncEntities = syncEntities;
        SyncEndCommandHandler = syncEndCommandHandler;
        QueueFacade = queueFacade;
        SynchronisationFactory = synchronisationFactory;
        ItemCoordinationLoggingHelper = itemCoordinationLoggingHelper;
        LockNameRegistry = lockNameRegistry;
        OrderedProcessingPointer = orderedProcessingPointer;
        SourceSessionFailureEvaluator = sourceSessionFailureEvaluator;
    }

    private ISyncEntities SyncEntities { get; }
    private ICommandHandler<ItemSyncEndCommand> SyncEndCommandHandler { get; }
    private IQueueFacade QueueFacade { get; }
    private ISynchronisationFactory SynchronisationFactory { get; }
    private IItemCoordinationLoggingHelper ItemCoordinationLoggingHelper { get; }
    private LockNameRegistry LockNameRegistry { get; }
    private IOrderedProcessingPointer OrderedProcessingPointer { get; }
    private ISourceSessionFailureEvaluator SourceSessionFailureEvaluator { get; }

    public async Task Consume(ItemProcessingCompleted message, MassTransit.ConsumeContext consumeContext)
    {
        // Assigned inside the lock block and read after it, so it is declared here.
        EFUploadSession uploadSession;

        // Include loads ItemUploadSession with the task because its UploadSessionID names the lock
        // and selects the session below.
        var task = SyncEntities.ItemProcessingTasks
            .Include(t => t.ItemUploadSession)
            .SingleOrDefault(t => t.ID == message.TaskID);

        // A task in any state other than Processing is only logged. Completion is still applied,
        // so a repeated notification is processed again.
        if (task.Status != ProcessingTaskStatus.Processing)
        {
            Logger.Warn(
                "Received {NotificationType} notification, but task is currently in state {Status}.",
                nameof(ItemProcessingCompleted),
                task.Status);
        }

        task.SetToComplete(message.CompleteTime);

        // Saving before taking the lock lets the all-tasks-completed query run under the lock see
        // this task as finished.
        SyncEntities.SaveChanges();

        CSharpFunctionalExtensions.Maybe<EFItemLog> itemLogForTask;

        // Time runs the factory and logs the template. The synchronisation is keyed by the upload
        // session's lock name and is disposed when the using block ends.
        using (var synchronisation = Time(Logger, () =>
        {
            return SynchronisationFactory.Create(
                SyncEntities,
                LockNameRegistry.GetForUploadSession(task.ItemUploadSession.UploadSessionID));
        }, messageTemplate: "Acquired synchronisation lock for upload session."))
        {
            uploadSession = Time(Logger, () =>
            {
                // Single throws if the session row is missing, which ends the message before the
                // pointer, sync end or failure steps run.
                return SyncEntities.UploadSessions.Single(session => session.ID == task.ItemUploadSession.UploadSessionID);
            }, "Fetched upload session entity.");

            var isUploadSessionComplete = uploadSession.IsComplete();
            var isUploadSessionMarkedForForcedTermination = uploadSession.ForceTermination;

            Logger.Debug(
                "Upload session {uploadSessionID} is complete = {uploadSessionComplete}, isUploadSessionMarkedForForcedTermination = {isUploadSessionMarkedForForcedTermination}.",
                uploadSession.ID,
                isUploadSessionComplete,
                isUploadSessionMarkedForForcedTermination);

            // Both flags gate enqueueing. For example, complete=true with ForceTermination=true
            // skips the source checks entirely.
            if (isUploadSessionComplete && !isUploadSessionMarkedForForcedTermination)
            {
                var sourceProcessingTaskExists = Time(
                    Logger, 
                    () => DoesSourceProcessingTaskExist(uploadSession), 
                    messageTemplate: "Queried for existence of source processing task entity.");

                var allItemProcessingTasksCompleted = Time(
                    Logger, 
                    () => SyncEntities.ItemUploadSessions.HasAllItemProcessingTasksCompleted(uploadSession.ID), 
                    messageTemplate: "Queried for completion of all item processing tasks.");

                Logger.Debug(
                    "Upload session {uploadSessionID} sourceProcessingTaskExists = {sourceProcessingTaskExists}, hasAllItemProcessingTasksCompleted = {allItemProcessingTasksCompleted}.",
                    uploadSession.ID,
                    sourceProcessingTaskExists,
                    allItemProcessingTasksCompleted);
                
                // An existing source task for the session blocks a second enqueue. Any item task
                // that is not completed defers the decision to a later completion message.
                if (!sourceProcessingTaskExists && allItemProcessingTasksCompleted)
                {
                    // The synchronisation is handed to the facade; the log template states that
                    // enqueueing also releases the lock.
                    await TimeAsync(
                        Logger,
                        () => QueueFacade.EnqueueSourceProcessing(uploadSession, synchronisation, consumeContext, consumeContext.CancellationToken),
                        messageTemplate: "Enqueued source processing and released synchronisation lock for upload session.");
                }
            }
        }

        // Runs after the lock block whether or not anything was enqueued.
        this.OrderedProcessingPointer.TryMoveNext(uploadSession.SourceID);

        itemLogForTask = ItemCoordinationLoggingHelper.GetMatchingItemLogForTaskWithLogging(task);

        // The sync end command is sent only when an item log exists and has not terminated; the
        // helper has already warned about a missing log.
        if (itemLogForTask.HasValue && !itemLogForTask.GetValueOrThrow().HasTerminated())
        {
            var syncEndCommand = TerminationCommandFactory.CreateItemSyncEndCommandForDeferredProcessing(
                task.ItemID,
                itemLogForTask.GetValueOrThrow().ID, 
                warningCount: null,
                hasMoreProcessingInFlight: HasMoreProcessingInFlightForSameItem(task));

            SyncEndCommandHandler.Handle(syncEndCommand);
        }

        // Runs last, after the task state and any sync end command have been handled.
        this.SourceSessionFailureEvaluator.TryFailSourceSession(uploadSession.ID);
    }

    /// <summary>
    /// Any source processing task linked to this upload session counts, whatever its status.
    /// </summary>
    private bool DoesSourceProcessingTaskExist(EFUploadSession uploadSession)
    {
        return this.SyncEntities.SourceProcessingTasks.Any(task => task.UploadSession.ID == uploadSession.ID);
    }

    /// <summary>
    /// Excludes the current task by ID and counts only tasks whose Status is not in
    /// ProcessingStatus.EndStates. For example, one other task for the item that is still Queued
    /// gives true, as long as Queued is not an end state.
    /// </summary>
    private bool HasMoreProcessingInFlightForSameItem(EFItemProcessingTask currentTask)
    {
        return SyncEntities.ItemProcessingTasks.Any(otherTask => otherTask.ID != currentTask.ID
                                                                 && otherTask.ItemID == currentTask.ItemID
                                                                 && !ProcessingStatus.EndStates.Contains(otherTask.Status));
    }
}
}
