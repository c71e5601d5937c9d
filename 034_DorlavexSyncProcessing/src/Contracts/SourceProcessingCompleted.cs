/*
 * Status-change event for finished source processing; it adds the completion time to the inherited
 * identifiers and correlation id.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
using System;

public class SourceProcessingCompleted : ProcessingTaskStatusChangedEvent
{
    public SourceProcessingCompleted(int entityID, long taskID, string subdomain, Guid correlationId, DateTime completeTime) : base(entityID, taskID, subdomain, correlationId)
    {
        CompleteTime = completeTime;
    }

    public DateTime CompleteTime { get; }
}
}
