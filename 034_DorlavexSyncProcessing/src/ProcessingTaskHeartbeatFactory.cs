/*
 * Builds heartbeat objects for item and source processing tasks, each bound to one task ID. Both
 * kinds share the injected read-committed sync connection factory and date-time provider, and both
 * use the fixed 30-second update interval. Each create method calls Start before returning, so the
 * caller receives a heartbeat that is already running.
 */
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.Entities;
using Shared.DateTimeProvider;
using System;

namespace Dorlavex.Sync.Processing
{
    internal class ProcessingTaskHeartbeatFactory : IProcessingTaskHeartbeatFactory
    {
        public ProcessingTaskHeartbeatFactory(IIsolatedReadCommittedSyncSqlConnectionFactory syncConnectionFactory, IDateTimeProvider dateTimeProvider)
        {
            SyncConnectionFactory = syncConnectionFactory;
            DateTimeProvider = dateTimeProvider;
        }

        //The amount of time we wait before updating LastHeartbeat to the current time.
        public static readonly TimeSpan DEFAULT_UPDATE_INTERVAL = TimeSpan.FromSeconds(30);

        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncConnectionFactory { get; }

        private IDateTimeProvider DateTimeProvider { get; }

        /// <summary>
        /// Reads only the ID from the EF entity; a null task throws here, before any heartbeat is
        /// created.
        /// </summary>
        public ItemProcessingTaskHeartbeat CreateItemProcessingTaskHeartbeat(EFItemProcessingTask itemProcessingTask)
        {
            var processingTaskHeartbeat = new ItemProcessingTaskHeartbeat(SyncConnectionFactory, itemProcessingTask.ID, DateTimeProvider, DEFAULT_UPDATE_INTERVAL);
            processingTaskHeartbeat.Start();
            return processingTaskHeartbeat;
        }

        /// <summary>
        /// Same construction and start order as the item variant, but it builds a
        /// SourceProcessingTaskHeartbeat.
        /// </summary>
        public SourceProcessingTaskHeartbeat CreateSourceProcessingTaskHeartbeat(EFSourceProcessingTask sourceProcessingTask)
        {
            var processingTaskHeartbeat = new SourceProcessingTaskHeartbeat(SyncConnectionFactory, sourceProcessingTask.ID, DateTimeProvider, DEFAULT_UPDATE_INTERVAL);
            processingTaskHeartbeat.Start();
            return processingTaskHeartbeat;
        }

    }
}
