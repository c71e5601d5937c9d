/*
 * Maps the reason a source or item task could not be processed to a requeue delay read from
 * configuration. The result depends only on the reason, so repeated calls with the same reason
 * return the same configured value.
 */
using System;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;

namespace Dorlavex.Sync.Processing.Coordination
{
    internal class FixedDelayRequeueStrategy : IRequeueDelayStrategy
    {
        public FixedDelayRequeueStrategy(IRequeueConfiguration requeueConfiguration)
        {
            RequeueConfiguration = requeueConfiguration;
        }

        private IRequeueConfiguration RequeueConfiguration { get; }

        public TimeSpan GetSourceTaskDelay(UnableToProcessReason unableToProcessReason)
        {
            switch (unableToProcessReason)
            {
                case UnableToProcessReason.RelatedDatabaseBuildInProgress:
                    return RequeueConfiguration.InitialSourceRelatedDatabaseBuildInProgressDelay;
                case UnableToProcessReason.UploadSessionNotReadyForProcessing:
                    // This is the source-task delay setting.
                    return RequeueConfiguration.InitialSourceProcessingTaskInProgressDelay;
                default:
                    // Any reason other than the two handled cases throws, so a new enum value
                    // needs a case added here before it can be requeued.
                    throw new ArgumentOutOfRangeException(nameof(unableToProcessReason));
            }
        }

        public TimeSpan GetItemTaskDelay(UnableToProcessReason unableToProcessReason)
        {
            switch (unableToProcessReason)
            {
                case UnableToProcessReason.RelatedDatabaseBuildInProgress:
                    return RequeueConfiguration.InitialItemRelatedDatabaseBuildInProgressDelay;
                case UnableToProcessReason.UploadSessionNotReadyForProcessing:
                    // Items use the same source-task setting for this reason, so changing that one
                    // value changes the delay for both task kinds.
                    return RequeueConfiguration.InitialSourceProcessingTaskInProgressDelay;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unableToProcessReason));
            }
        }
    }
}
