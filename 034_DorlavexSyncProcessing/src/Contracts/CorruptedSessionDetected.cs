/*
 * Message contracts reporting that a processing session refers to an item or source, or its task,
 * that no longer exists. The two concrete messages add nothing to their abstract base. The base
 * stores the entity, task, subdomain and correlation identifiers, and an issue detail whose length
 * is capped.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
using MassTransit;
using Dorlavex.Sync.Processing.Consumers.Infrastructure;
using Dorlavex.Sync.Server.Util;
using System;

public abstract class CorruptedSessionDetected : IMessage, CorrelatedBy<Guid>
{
    public CorruptedSessionDetected(int entityID, long taskID, string subdomain, Guid correlationId, string issueDetail)
    {
        EntityID = entityID;
        TaskID = taskID;
        Subdomain = subdomain;
        CorrelationId = correlationId;
        // When issueDetail is null, the runtime type name is used instead, for example
        // "SourceOrSourceTaskNoLongerExistsDetected", so the truncation below always gets text.
        var detail = issueDetail ?? this.GetType().Name;
        // The text is cut to MessageConstraints.STRING_PROPERTY_MAX_LENGTH, the same limit the
        // other contracts apply to their free-text properties.
        detail = detail.FriendlyTruncateIfOverLimit(MessageConstraints.STRING_PROPERTY_MAX_LENGTH);
        IssueDetail = detail;
    }

    public int EntityID { get; }
    public long TaskID { get; }
    public string Subdomain { get; }
    public Guid CorrelationId { get; }
    public string IssueDetail { get; }
}

public class ItemOrItemTaskNoLongerExistsDetected : CorruptedSessionDetected
{
    public ItemOrItemTaskNoLongerExistsDetected(int entityID, long taskID, string subdomain, Guid correlationId, string issueDetail)
        : base(entityID, taskID, subdomain, correlationId, issueDetail)
    {
    }
}

public class SourceOrSourceTaskNoLongerExistsDetected : CorruptedSessionDetected
{
    public SourceOrSourceTaskNoLongerExistsDetected(int entityID, long taskID, string subdomain, Guid correlationId, string issueDetail)
        : base(entityID, taskID, subdomain, correlationId, issueDetail)
    {
    }
}
}
