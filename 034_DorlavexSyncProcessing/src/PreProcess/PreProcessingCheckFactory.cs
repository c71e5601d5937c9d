/*
 * Builds the pre-processing check for item tasks and for source tasks. Each check is paired with
 * its session-readiness detector and the shared heartbeat threshold, then wrapped in
 * PreProcessingCheckStatisticsDecorator so every GetResult call is timed.
 */
using NLog;
using Dorlavex.Sync.Entities;
using Shared.DateTimeProvider;
using System;
using System.Data.Entity;

namespace Dorlavex.Sync.Processing.PreProcess
{
    /// <inheritdoc cref="IPreProcessingCheckFactory"/>
    internal class PreProcessingCheckFactory : IPreProcessingCheckFactory
    {
        /// <summary>
        /// Five heartbeat update intervals. If the interval were 30 seconds, the threshold would be
        /// 150 seconds, so a running task has to miss several heartbeats before it is treated as
        /// abandoned.
        /// </summary>
        private static readonly TimeSpan DEFAULT_HEARTBEAT_LAPSED_THRESHOLD = TimeSpan.FromSeconds(ProcessingTaskHeartbeatFactory.DEFAULT_UPDATE_INTERVAL.TotalSeconds * 5);

        public IPreProcessingCheck CreateForItem(IDbSet<EFItem> items, IDbSet<EFItemProcessingTask> itemProcessingTasks, IDatabaseBuildingForEntityDetector<EFItem> databaseIsBuildingForSyncItemDetector, IDateTimeProvider dateTimeProvider)
        {
            var check = new PreProcessingCheck<EFItem, EFItemProcessingTask>(items, itemProcessingTasks,
                databaseIsBuildingForSyncItemDetector, new SessionReadyForItemProcessingDetector(), dateTimeProvider, DEFAULT_HEARTBEAT_LAPSED_THRESHOLD);

            return new PreProcessingCheckStatisticsDecorator(check);
        }

        public IPreProcessingCheck CreateForSource(IDbSet<EFSource> sources, IDbSet<EFSourceProcessingTask> sourceProcessingTasks,
            IDatabaseBuildingForEntityDetector<EFSource> databaseBuildingForSyncSourceDetector, IDateTimeProvider dateTimeProvider)
        {
            var check = new PreProcessingCheck<EFSource, EFSourceProcessingTask>(sources,
                sourceProcessingTasks, databaseBuildingForSyncSourceDetector, new SessionReadyForSourceProcessingDetector(), dateTimeProvider, DEFAULT_HEARTBEAT_LAPSED_THRESHOLD);

            return new PreProcessingCheckStatisticsDecorator(check);
        }
    }
}
