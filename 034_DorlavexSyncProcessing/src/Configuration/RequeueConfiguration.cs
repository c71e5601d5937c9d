/*
 * Turns the four initial requeue delays, configured in whole seconds, into TimeSpans once at
 * construction, so later reads don't touch the config section. The item and source "database build
 * in progress" settings map to the properties named RelatedDatabase. For example, an
 * initialItemDatabaseBuildInProgressRequeueDelaySeconds of 45 gives an
 * InitialItemRelatedDatabaseBuildInProgressDelay of 00:00:45.
 */
using System;

namespace Dorlavex.Sync.Processing.Configuration
{
    internal class RequeueConfiguration : IRequeueConfiguration
    {
        public RequeueConfiguration(IMassTransitSection massTransitSection)
        {
            InitialItemRelatedDatabaseBuildInProgressDelay = TimeSpan.FromSeconds(massTransitSection.InitialItemDatabaseBuildInProgressRequeueDelaySeconds);
            InitialSourceRelatedDatabaseBuildInProgressDelay = TimeSpan.FromSeconds(massTransitSection.InitialSourceDatabaseBuildInProgressRequeueDelaySeconds);
            InitialItemProcessingTaskInProgressDelay = TimeSpan.FromSeconds(massTransitSection.InitialItemProcessingTaskInProgressRequeueDelaySeconds);
            InitialSourceProcessingTaskInProgressDelay = TimeSpan.FromSeconds(massTransitSection.InitialSourceProcessingTaskInProgressRequeueDelaySeconds);
        }

        public TimeSpan InitialItemRelatedDatabaseBuildInProgressDelay { get; }
        public TimeSpan InitialSourceRelatedDatabaseBuildInProgressDelay { get; }
        public TimeSpan InitialItemProcessingTaskInProgressDelay { get; }
        public TimeSpan InitialSourceProcessingTaskInProgressDelay { get; }
    }
}
