/*
 * Status-change event for failed source processing; it adds the completion time and an info text.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
using Dorlavex.Sync.Processing.Consumers.Infrastructure;
using Dorlavex.Sync.Server.Util;
using System;

public class SourceProcessingFailed : ProcessingTaskStatusChangedEvent
{
    public SourceProcessingFailed(int entityID, long taskID, string subdomain, Guid correlationId, DateTime completeTime, string info) : base(entityID, taskID, subdomain, correlationId)
    {
        CompleteTime = completeTime;
        // Info is capped at the shared string property limit. Unlike CorruptedSessionDetected,
        // nothing replaces a null value before the truncation.
        Info = info.FriendlyTruncateIfOverLimit(MessageConstraints.STRING_PROPERTY_MAX_LENGTH);
    }

    public DateTime CompleteTime { get; }
    public string Info { get; }
}
}
