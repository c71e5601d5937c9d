/*
 * The address of each of the three processing queues, as a Uri.
 */
using System;

namespace Dorlavex.Sync.Processing.Configuration
{
    public interface IQueueConfiguration
    {
        Uri ProcessingCoordinationQueueUri { get; }
        Uri ItemProcessingQueueUri { get; }
        Uri SourceProcessingQueueUri { get; }
    }
}
