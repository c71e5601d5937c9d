/*
 * Decides whether a processing task for an item or a source should run now. It loads the task and
 * its entity from the database and applies a fixed sequence of checks. Each check either returns a
 * PreProcessingCheckResult at once or falls through to the next: task status, session termination,
 * session readiness, related database builds, and finally duplicate detection for tasks already in
 * Processing. The detectors and the clock are injected, so one generic sequence serves both item
 * tasks and source tasks.
 */
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Contracts;
using Shared.DateTimeProvider;
using System;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Sync.Processing.PreProcess
{
    /// <inheritdoc cref="IPreProcessingCheck" />
    internal class PreProcessingCheck<TEntity, TProcessingTaskEntity> : IPreProcessingCheck
    where TEntity : class, IProcessableEntity
    where TProcessingTaskEntity : class, ISyncProcessingTaskEntity
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public PreProcessingCheck(IDbSet<TEntity> entities,
            IDbSet<TProcessingTaskEntity> processingTasks,
            IDatabaseBuildingForEntityDetector<TEntity> databaseBuildingForEntityDetector, ISessionReadyForProcessingDetector<TProcessingTaskEntity> sessionReadyForProcessingDetector, IDateTimeProvider dateTimeProvider, TimeSpan heartbeatLapsedThreshold)
        {
            Entities = entities;
            ProcessingTasks = processingTasks;
            DatabaseBuildingForEntityDetector = databaseBuildingForEntityDetector;
            SessionReadyForProcessingDetector = sessionReadyForProcessingDetector;
            DateTimeProvider = dateTimeProvider;
            HeartbeatLapsedThreshold = heartbeatLapsedThreshold;
        }

        private IDbSet<TEntity> Entities { get; }
        private IDbSet<TProcessingTaskEntity> ProcessingTasks { get; }
        private IDatabaseBuildingForEntityDetector<TEntity> DatabaseBuildingForEntityDetector { get; }
        private ISessionReadyForProcessingDetector<TProcessingTaskEntity> SessionReadyForProcessingDetector { get; }
        private IDateTimeProvider DateTimeProvider { get; }
        /// <summary>
        /// How long a task in Processing may go without a heartbeat before it is treated as
        /// abandoned; it is compared with the current UTC time minus LastHeartbeat.
        /// </summary>
        private TimeSpan HeartbeatLapsedThreshold { get; }

        /// <summary>
        /// The message supplies both keys: EntityID for the entity row and TaskID for the task row.
        /// processingAttempt is read only in the Processing branch, where it is compared with 1.
        /// </summary>
        public PreProcessingCheckResult GetResult(IProcessingTask message, int processingAttempt)
        {
            var entity = Entities.Find(message.EntityID);
            var processingTask = ProcessingTasks.Find(message.TaskID);

            Logger.Info("{taskType} is in state {status} with {requeueCount} requeues.", typeof(TProcessingTaskEntity).Name, processingTask.Status, processingTask.RequeueCount);

            // Only Queued and Processing are runnable; any other status aborts before the session
            // detectors are consulted.
            if (processingTask.Status != "Queued" && processingTask.Status != "Processing")
            {
                Logger.Warn("{taskType} is in state {status}. Consumer will abort.", typeof(TProcessingTaskEntity).Name, processingTask.Status);

                return new PreProcessingCheckResult(PreProcessingCheckResultCode.TaskInNonProcessableStatus_Abort);
            }

            // Termination is checked before readiness, so a terminated session yields the cancel
            // result even if it would also report not ready.
            if (SessionReadyForProcessingDetector.HasProcessingBeenTerminatedForSession(processingTask))
            {
                Logger.Warn("The processing for the upload session related to this entity has terminated. Task will abort as cancelled.");

                return new PreProcessingCheckResult(PreProcessingCheckResultCode.UploadSessionProcessingTerminated_AbortWithCancel);
            }

            // Only the not-ready result and the build-in-progress result carry a message for
            // reporting; the abort and process results leave Message null.
            if (!SessionReadyForProcessingDetector.IsSessionReadyForProcessing(processingTask))
            {
                Logger.Info("The upload session for this entity is not ready for processing yet.");

                return new PreProcessingCheckResult(PreProcessingCheckResultCode.UploadSessionNotReadyForProcessing_CannotProcessYet, "Upload session not ready for processing");
            }

            // ToList materialises the detector's sequence once, so Any and both Join calls below
            // read the same list.
            var relatedDatabasesBuilding = DatabaseBuildingForEntityDetector.GetDatabasesBuildingForEntity(entity).ToList();

            if (relatedDatabasesBuilding.Any())
            {
                Logger.Info("Builds for related databases {relatedDatabases} are currently in progress, processing cannot proceed at this time.", string.Join(", ", relatedDatabasesBuilding.Select(db => db.Name)));

                // The log lists the database names while the result message lists their IDs, for
                // example "Builds in progress for related databases: 3, 7".
                return new PreProcessingCheckResult(PreProcessingCheckResultCode.RelatedDatabaseBuildInProgress_CannotProcessYet, $"Builds in progress for related databases: {string.Join(", ", relatedDatabasesBuilding.Select(db => db.ID))}");
            }

            // Reached only when every earlier check passed. A task already marked Processing is
            // judged by its heartbeat to tell stalled work from work that is likely still running.
            if (processingTask.Status == "Processing")
            {
                // Any attempt after the first skips the heartbeat test and processes anyway, so
                // only a first attempt can be rejected as a likely duplicate.
                if (processingAttempt > 1)
                {
                    return new PreProcessingCheckResult(PreProcessingCheckResultCode.TaskAlreadyProcessing_ProcessAnyway);
                }

                Logger.Warn("{taskType} is already in state {status}.", typeof(TProcessingTaskEntity).Name, "Processing");

                // Example with a 150-second threshold: a heartbeat 200 seconds ago exceeds it and
                // processing proceeds, while one 40 seconds ago does not and the task is reported
                // as a likely duplicate. An elapsed time exactly equal to the threshold counts as
                // not lapsed, because the test is strictly greater.
                var elapsedTimeSinceLastHeartbeat = DateTimeProvider.GetDateTimeUtcNow() - processingTask.LastHeartbeat;
                if (elapsedTimeSinceLastHeartbeat > HeartbeatLapsedThreshold)
                {
                    Logger.Info("Last heartbeat was at {LastHeartbeat}, processing has likely terminated. Proceeding with processing.", processingTask.LastHeartbeat);

                    return new PreProcessingCheckResult(PreProcessingCheckResultCode.TaskAlreadyProcessing_ProcessAnyway);
                }

                Logger.Info("Last heartbeat was at {LastHeartbeat}, processing is likely still running. Aborting processing.", processingTask.LastHeartbeat);

                return new PreProcessingCheckResult(PreProcessingCheckResultCode.TaskAlreadyProcessing_LikelyDuplicate);
            }

            // A Queued task that passed every check.
            return new PreProcessingCheckResult(PreProcessingCheckResultCode.AllChecksPassed_Process);
        }
    }
}
