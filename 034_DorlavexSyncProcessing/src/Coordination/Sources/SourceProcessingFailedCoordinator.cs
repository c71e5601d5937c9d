/*
 * Handles SourceProcessingFailed. It loads the source task with its upload session, marks it
 * failed and saves, then advances the ordered processing pointer for the source. If the session's
 * source log has not terminated, it sends a source sync fail command with the message info, an
 * in-flight flag for the source and a generated sync log key.
 */
namespace Dorlavex.Sync.Processing.Coordination.Sources
{
using Entities;
using Server;
using Processing.Contracts;
using Server.Source.SyncFail;
using Server.UploadSession;
using Shared.CQS;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Util;
using NLog;

internal class SourceProcessingFailedCoordinator : IMessageConsumer<SourceProcessingFailed>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public SourceProcessingFailedCoordinator(
        ISyncEntities syncEntities,
        ICommandHandler<SyncFailCommand> syncFailCommandHandler,
        IInflightProcessingForSourceInspector inflightProcessingForSourceInspector,
        IOrderedProcessingPointer orderedProcessingPointer,
        ISyncLogKeyGenerator syncLogKeyGenerator)
    {
        SyncEntities = syncEntities;
        SyncFailCommandHandler = syncFailCommandHandler;
        InflightProcessingForSourceInspector = inflightProcessingForSourceInspector;
        OrderedProcessingPointer = orderedProcessingPointer;
        SyncLogKeyGenerator = syncLogKeyGenerator;
    }

    private ISyncEntities SyncEntities { get; }
    private ICommandHandler<SyncFailCommand> SyncFailCommandHandler { get; }
    private IInflightProcessingForSourceInspector InflightProcessingForSourceInspector { get; }
    private IOrderedProcessingPointer OrderedProcessingPointer { get; }
    private ISyncLogKeyGenerator SyncLogKeyGenerator { get; }
    

    public Task Consume(SourceProcessingFailed message, MassTransit.ConsumeContext consumeContext)
    {
        // Include brings in the UploadSession needed for the SourceID and SourceLog after the
        // save.
        var task = FetchTaskEntityWithUploadSession(message.TaskID, SyncEntities.SourceProcessingTasks);

        // A wrong state is only logged; the failure is still recorded.
        if (task.Status != ProcessingTaskStatus.Processing)
        {
            Logger.Warn(
                "Received {NotificationType} notification, but task is currently in state {Status}.",
                nameof(SourceProcessingFailed),
                task.Status);
        }

        task.SetToFailed(message.CompleteTime);

        SyncEntities.SaveChanges();

        var uploadSession = task.UploadSession;

        // Advances before the source log check, so the pointer moves even when no fail command is
        // sent.
        this.OrderedProcessingPointer.TryMoveNext(uploadSession.SourceID);

        var sourceLog = uploadSession.SourceLog;

        // A terminated source log gets no second fail command.
        if (!sourceLog.HasTerminated())
        {
            var syncLogKey = SyncLogKeyGenerator.GenerateKey(sourceLog);
            
            var syncFailCommand = TerminationCommandFactory.CreateSourceSyncFailCommandForDeferredProcessing(
                task.SourceID,
                sourceLog.ID,
                uploadSession.ID,
                message.Info,
                this.InflightProcessingForSourceInspector.HasMoreInFlightProcessing(task.SourceID),
                syncLogKey);

            SyncFailCommandHandler.Handle(syncFailCommand);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// SingleOrDefault returns null for an unknown ID and throws if more than one task matches.
    /// </summary>
    private EFSourceProcessingTask FetchTaskEntityWithUploadSession(long taskID, IDbSet<EFSourceProcessingTask> sourceProcessingTasks)
    {
        return sourceProcessingTasks.Include(t => t.UploadSession).SingleOrDefault(t => t.ID == taskID);
    }
}
}
