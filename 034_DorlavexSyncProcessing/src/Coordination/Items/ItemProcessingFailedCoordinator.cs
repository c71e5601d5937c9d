/*
 * Handles ItemProcessingFailed. It marks the item task failed and saves, then advances the ordered
 * processing pointer for the task's source. If the item log exists and has not terminated, it
 * sends an item sync fail command carrying the failure info. Last, it asks the failure evaluator
 * to try failing the upload session. Unlike the completed handler, it takes no lock and never
 * enqueues source processing. Because each step reads the state the earlier ones saved, the order
 * matters.
 */
namespace Dorlavex.Sync.Processing.Coordination.Items
{
using Entities;
using Server;
using Processing.Contracts;
using Shared.CQS;
using Server.Item.SyncFail;
using Server.UploadSession;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Constants.Sync;
using NLog;

internal class ItemProcessingFailedCoordinator : IMessageConsumer<ItemProcessingFailed>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public ItemProcessingFailedCoordinator(
        ISyncEntities syncEntities, 
        ICommandHandler<ItemSyncFailCommand> syncFailCommandHandler,
        IItemCoordinationLoggingHelper itemCoordinationLoggingHelper,
        IOrderedProcessingPointer orderedProcessingPointer,
        ISourceSessionFailureEvaluator sourceSessionFailureEvaluator)
    {
        SyncEntities = syncEntities;
        SyncFailCommandHandler = syncFailCommandHandler;
        ItemCoordinationLoggingHelper = itemCoordinationLoggingHelper;
        OrderedProcessingPointer = orderedProcessingPointer;
        SourceSessionFailureEvaluator = sourceSessionFailureEvaluator;
    }

    private ISyncEntities SyncEntities { get; }
    private ICommandHandler<ItemSyncFailCommand> SyncFailCommandHandler { get; }
    private IItemCoordinationLoggingHelper ItemCoordinationLoggingHelper { get; }
    private IOrderedProcessingPointer OrderedProcessingPointer { get; }
    private ISourceSessionFailureEvaluator SourceSessionFailureEvaluator { get; }

    public Task Consume(ItemProcessingFailed message, MassTransit.ConsumeContext consumeContext)
    {
        // Looked up by key. The task's ItemUploadSession and that session's UploadSession supply
        // the source and session IDs used later.
        var task = SyncEntities.ItemProcessingTasks.Find(message.TaskID);

        // A wrong starting state is only logged; the failure is still recorded.
        if (task.Status != ProcessingTaskStatus.Processing)
        {
            Logger.Warn(
                "Received {NotificationType} notification, but task is currently in state {Status}.",
                nameof(ItemProcessingFailed),
                task.Status);
        }

        task.SetToFailed(message.CompleteTime);

        SyncEntities.SaveChanges();

        // Advances right after the save and before the item log check, so the pointer moves even
        // when no fail command is sent.
        this.OrderedProcessingPointer.TryMoveNext(task.ItemUploadSession.UploadSession.SourceID);

        var itemLogForTask = ItemCoordinationLoggingHelper.GetMatchingItemLogForTaskWithLogging(task);

        // No command is sent when the item log is missing or has already terminated.
        if (itemLogForTask.HasValue && !itemLogForTask.GetValueOrThrow().HasTerminated())
        {
            var syncFailCommand = TerminationCommandFactory.CreateItemSyncFailCommandForDeferredProcessing(
                task.ItemID,
                itemLogForTask.GetValueOrThrow().ID, 
                message.Info, 
                HasMoreProcessingInFlightForSameItem(SyncEntities, task));

            SyncFailCommandHandler.Handle(syncFailCommand);
        }

        // Runs on every path that gets this far, after the task state and any fail command.
        this.SourceSessionFailureEvaluator.TryFailSourceSession(task.ItemUploadSession.UploadSession.ID);

        // All the work here is synchronous, so an already-completed task is returned.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns true when any other task for the same item has a status outside
    /// ProcessingStatus.EndStates. The context is passed in rather than read from the property.
    /// </summary>
    private bool HasMoreProcessingInFlightForSameItem(ISyncEntities syncEntities, EFItemProcessingTask currentTask)
    {
        return syncEntities.ItemProcessingTasks.Any(otherTask => otherTask.ID != currentTask.ID
                                                                 && otherTask.ItemID == currentTask.ItemID
                                                                 && !ProcessingStatus.EndStates.Contains(otherTask.Status));
    }
}
}
