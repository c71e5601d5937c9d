/*
 * Handles ItemUnableToProcess. Inside a transaction it loads the item task and hands it, with the
 * message's reason and a RequeueReason built from the message text, to the queue facade to be
 * requeued.
 */
namespace Dorlavex.Sync.Processing.Coordination.Items
{
using Entities;
using Shared.Logging.Logger.ApplicationErrors;
using Processing.Contracts;
using Processing.Endpoints;
using Server.UploadSession;
using System.Threading.Tasks;
using NLog;

internal class ItemUnableToProcessCoordinator : IMessageConsumer<ItemUnableToProcess>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    public ItemUnableToProcessCoordinator(
        ISyncEntities syncEntities,
        IApplicationErrorLogger applicationErrorLogger, 
        IQueueFacade queueFacade)
    {
        SyncEntities = syncEntities;
        ApplicationErrorLogger = applicationErrorLogger;
        QueueFacade = queueFacade;
    }

    private ISyncEntities SyncEntities { get; }
    private IApplicationErrorLogger ApplicationErrorLogger { get; }
    private IQueueFacade QueueFacade { get; }

    public async Task Consume(ItemUnableToProcess message, MassTransit.ConsumeContext consumeContext)
    {
        using (var transaction = SyncEntities.BeginTransaction())
        {
            var task = SyncEntities.ItemProcessingTasks.Find(message.TaskID);

            // Unlike the completed and failed handlers, the expected state here is the literal
            // "Queued" rather than ProcessingTaskStatus.Processing. Any other state is only logged
            // and the requeue still goes ahead.
            if (task.Status != "Queued")
            {
                Logger.Warn(
                    "Received {NotificationType} notification, but task is currently in state {Status}.",
                    nameof(ItemUnableToProcess),
                    task.Status);
            }

            // The open transaction is passed to the facade together with the task. It is disposed
            // as soon as the awaited requeue returns.
            await QueueFacade.RequeueItemProcessing(transaction, task, message.Reason, RequeueReason.From(message.ReasonMessage), consumeContext);
        }
    }
}
}
