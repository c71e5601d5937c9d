/*
 * Status-change event for a source task that could not be processed; it carries an
 * UnableToProcessReason and a message.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
using Dorlavex.Sync.Processing.Consumers.Infrastructure;
using Dorlavex.Sync.Server.Util;
using System;

public class SourceUnableToProcess : ProcessingTaskStatusChangedEvent
{
    public SourceUnableToProcess(int entityID, long taskID, string subdomain, Guid correlationId, UnableToProcessReason reason, string reasonMessage) : base(entityID, taskID, subdomain, correlationId)
    {
        Reason = reason;
        // ReasonMessage is cut to MessageConstraints.STRING_PROPERTY_MAX_LENGTH, with no fallback
        // for null.
        ReasonMessage = reasonMessage.FriendlyTruncateIfOverLimit(MessageConstraints.STRING_PROPERTY_MAX_LENGTH);
    }

    public UnableToProcessReason Reason { get; }
    public string ReasonMessage { get; }
}
}
