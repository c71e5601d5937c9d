/*
 * Decides, under a lock for one upload session, whether its source session should be failed, and
 * if so issues a sync-fail command. The session is loaded with its source log and item tasks, and
 * five flags are computed and logged. The method returns false unless four things hold: the
 * session is complete, the source log has no end date, every item task is end-stated, and either
 * some item task did not complete or termination was forced. When all four hold, it builds the
 * command, including whether the source still has processing in flight and a key generated from
 * the log. It hands the command to the handler and returns true.
 */
using System.Data.Entity;
using System.Linq;
using CSharpFunctionalExtensions;
using NLog;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Coordination.Sources;
using Dorlavex.Sync.Processing.Util;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.Source.SyncFail;
using Shared.CQS;
using Shared.Extensions;

namespace Dorlavex.Sync.Processing.Coordination
{
    internal class SourceSessionFailureEvaluator : ISourceSessionFailureEvaluator
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public SourceSessionFailureEvaluator(
            IIsolatedReadCommittedSyncSqlConnectionFactory syncConnectionFactory,
            IDbSet<EFUploadSession> uploadSessions,
            Shared.EF.Transactions.ISynchronisationFactory synchronisationFactory,
            LockNameRegistry lockNameRegistry,
            IInflightProcessingForSourceInspector inflightProcessingForSourceInspector,
            ISyncLogKeyGenerator syncLogKeyGenerator,
            ICommandHandler<SyncFailCommand> sourceSyncFailCommandHandler)
        {
            SyncConnectionFactory = syncConnectionFactory;
            UploadSessions = uploadSessions;
            SynchronisationFactory = synchronisationFactory;
            LockNameRegistry = lockNameRegistry;
            InflightProcessingForSourceInspector = inflightProcessingForSourceInspector;
            SyncLogKeyGenerator = syncLogKeyGenerator;
            SourceSyncFailCommandHandler = sourceSyncFailCommandHandler;
        }

        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncConnectionFactory { get; }

        private IDbSet<EFUploadSession> UploadSessions { get; }

        private Shared.EF.Transactions.ISynchronisationFactory SynchronisationFactory { get; }

        private LockNameRegistry LockNameRegistry { get; }

        private IInflightProcessingForSourceInspector InflightProcessingForSourceInspector { get; }

        private ISyncLogKeyGenerator SyncLogKeyGenerator { get; }

        private ICommandHandler<SyncFailCommand> SourceSyncFailCommandHandler { get; }
        /// <summary>
        ///     Failing Source in session of 'source'
        ///     Check if SourceLog is marked as End  -
        ///     Are ALL ItemTasks also marked as End
        /// </summary>
        public bool TryFailSourceSession(long uploadSessionID)
        {
            // The lock here is per upload session, while OrderedProcessingPointer locks per
            // source.
            using (SynchronisationFactory.CreateIndependent(SyncConnectionFactory, LockNameRegistry.GetForUploadSession(uploadSessionID)))
            {
                // Single throws when no session has this ID. The Includes load the log and tasks
                // needed by the in-memory checks.
                var session = UploadSessions
                    .Include(s => s.SourceLog)
                    .Include(s => s.ItemUploadSessions.Select(isession => isession.ItemProcessingTask))
                    .Single(s => s.ID == uploadSessionID);

                bool isUploadSessionComplete = session.IsComplete();
                // An open log is one with no EndDate. Once an EndDate is set, the session is never
                // failed again here.
                bool isAssociatedSourceLogOpen = !session.SourceLog.EndDate.HasValue;

                // Item sessions without a task are ignored, just as in the completion check below.
                bool hasAnyItemTaskNotEndStated =
                    session.ItemUploadSessions
                        .Select(itemSession => itemSession.ItemProcessingTask)
                        .Where(task => task != null)
                        .Any(task => !task.IsEndStated());

                // Uses the in-memory overload on the included data. It is also true when there are
                // no tasks.
                var hasAllItemTasksCompleted = session.ItemUploadSessions.HasAllItemProcessingTasksCompleted();

                bool hasTerminationBeenForced = session.ForceTermination;

                // All flags are logged before any of them decides the outcome, so every call
                // leaves a record of why it did or did not fail the session.
                Logger.Info(
                    "isUploadSessionComplete={isUploadSessionComplete}, " +
                    "isAssociatedSourceLogOpen={isAssociatedSourceLogOpen}, " +
                    "hasAnyItemTaskNotEndStated={hasAnyItemTaskNotEndStated}, " +
                    "hasAllItemTasksCompleted={hasAllItemTasksCompleted}, " +
                    "hasTerminationBeenForced={hasTerminationBeenForced}",
                    isUploadSessionComplete,
                    isAssociatedSourceLogOpen,
                    hasAnyItemTaskNotEndStated,
                    hasAllItemTasksCompleted,
                    hasTerminationBeenForced);

                if (!isUploadSessionComplete)
                    return false;

                if (!isAssociatedSourceLogOpen)
                    return false;

                if (hasAnyItemTaskNotEndStated)
                    return false;

                // If every task completed, the session is failed only when termination was forced.
                // If any task ended without completing, it is failed.
                if (hasAllItemTasksCompleted && !hasTerminationBeenForced)
                    return false;

                var log = session.SourceLog;
                string logKey = SyncLogKeyGenerator.GenerateKey(log);
                // The in-flight flag covers all of the source's sessions and tasks at this moment,
                // not just this session.
                var syncFail = TerminationCommandFactory.CreateSourceSyncFailCommandForDeferredProcessing(session.SourceID, log.ID, session.ID, "An item has failed processing.",
                    InflightProcessingForSourceInspector.HasMoreInFlightProcessing(session.SourceID), logKey);

                Logger.Info("Source {sourceID} - Failing source session, not all processing completed successfully.", session.SourceID);
                SourceSyncFailCommandHandler.Handle(syncFail);

                return true;
            }
        }
    }
}
