/*
 * Handles SourceProcessingCompleted. It loads the source task with its upload session, marks the
 * task complete and saves. If the session's source log has not terminated, it sends a source sync
 * end command with a generated sync log key and a flag for whether more processing is in flight
 * for the source. Finally it advances the ordered processing pointer for the source.
 */
namespace Dorlavex.Sync.Processing.Coordination.Sources
{
using Entities;
using Processing.Contracts;
using Server;
using Server.Source.SyncEnd;
using Server.UploadSession;
using Shared.CQS;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Linq;
using Util;
using NLog;

internal class SourceProcessingCompletedCoordinator : IMessageConsumer<SourceProcessingCompleted>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public SourceProcessingCompletedCoordinator(
        ISyncEntities syncEntities,
        ICommandHandler<SyncEndCommand> syncEndCommandHandler,
        IInflightProcessingForSourceInspector inflightProcessingForSourceInspector,
        IOrderedProcessingPointer orderedProcessingPointer,
        ISyncLogKeyGenerator syncLogKeyGenerator)
    {
        SyncEntities = syncEntities;
        SyncEndCommandHandler = syncEndCommandHandler;
        InflightProcessingForSourceInspector = inflightProcessingForSourceInspector;
        OrderedProcessingPointer = orderedProcessingPointer;
        SyncLogKeyGenerator = syncLogKeyGenerator;
    }

    private ISyncEntities SyncEntities { get; }
    private ICommandHandler<SyncEndCommand> SyncEndCommandHandler { get; }
    private IInflightProcessingForSourceInspector InflightProcessingForSourceInspector { get; }
    private IOrderedProcessingPointer OrderedProcessingPointer { get; }
    private ISyncLogKeyGenerator SyncLogKeyGenerator { get; }
    

    public Task Consume(SourceProcessingCompleted message, MassTransit.ConsumeContext consumeContext)
    {
        // Include brings in the UploadSession, whose SourceLog and SourceID are read after the
        // save.
        var task = FetchTaskEntityWithUploadSession(message.TaskID, SyncEntities.SourceProcessingTasks);

        // A wrong state is only logged; completion is still applied.
        if (task.Status != ProcessingTaskStatus.Processing)
        {
            Logger.Warn(
                "Received {NotificationType} notification, but task is currently in state {Status}.",
                nameof(SourceProcessingCompleted),
                task.Status);
        }

        task.SetToComplete(message.CompleteTime);

        SyncEntities.SaveChanges();

        var uploadSession = task.UploadSession;

        var sourceLog = uploadSession.SourceLog;

        // A source log that has already terminated gets no end command, but the pointer below
        // still advances.
        if (!sourceLog.HasTerminated())
        {
            var syncLogKey = SyncLogKeyGenerator.GenerateKey(sourceLog);

            var syncEndCommand = TerminationCommandFactory.CreateSourceSyncEndCommandForDeferredProcessing(
                task.SourceID,
                sourceLog.ID,
                uploadSession.ID,
                hasMoreProcessingInFlight: this.InflightProcessingForSourceInspector.HasMoreInFlightProcessing(
                    task.SourceID), syncLogKey);

            SyncEndCommandHandler.Handle(syncEndCommand);
        }

        // Here the pointer moves after the sync end command; the failed coordinator moves it
        // before the fail command.
        this.OrderedProcessingPointer.TryMoveNext(uploadSession.SourceID);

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
