/*
 * Handles SourceUnableToProcess. Inside a transaction it loads the source task and passes it, with
 * the reason and a RequeueReason built from the message text, to the queue facade to be requeued.
 */
namespace Dorlavex.Sync.Processing.Coordination.Sources
{
using Entities;
using Processing.Contracts;
using Processing.Endpoints;
using Server;
using Server.UploadSession;
using System.Threading.Tasks;
using NLog;

internal class SourceUnableToProcessCoordinator : IMessageConsumer<SourceUnableToProcess>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    public SourceUnableToProcessCoordinator(
        ISyncEntities syncEntities, 
        IQueueFacade queueFacade)
    {
        SyncEntities = syncEntities;
        QueueFacade = queueFacade;
    }

    private ISyncEntities SyncEntities { get; }
    private IQueueFacade QueueFacade { get; }

    public async Task Consume(SourceUnableToProcess message, MassTransit.ConsumeContext consumeContext)
    {
        using (var transaction = SyncEntities.BeginTransaction())
        {
            var task = SyncEntities.SourceProcessingTasks.Find(message.TaskID);

            // The expected state is the literal "Queued"; any other state is logged and the
            // requeue still proceeds.
            if (task.Status != "Queued")
            {
                Logger.Warn(
                    "Received {NotificationType} notification, but task is currently in state {Status}.",
                    nameof(SourceUnableToProcess),
                    task.Status);
            }
            
            // The open transaction is passed to the facade, and it is disposed once the awaited
            // requeue returns.
            await QueueFacade.RequeueSourceProcessing(transaction, task, message.Reason, RequeueReason.From(message.ReasonMessage), consumeContext);
        }
    }
}
}
