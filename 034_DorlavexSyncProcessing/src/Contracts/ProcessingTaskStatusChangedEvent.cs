/*
 * Base event for a change in a processing task's status. It carries entity, task and subdomain
 * identifiers and a Guid CorrelationId that meets MassTransit's CorrelatedBy<Guid>; every property
 * is set once in the constructor.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
using MassTransit;
using System;

public class ProcessingTaskStatusChangedEvent : IMessage, CorrelatedBy<Guid>
{
    public ProcessingTaskStatusChangedEvent(int entityID, long taskID, string subdomain, Guid correlationId)
    {
        EntityID = entityID;
        TaskID = taskID;
        Subdomain = subdomain;
        CorrelationId = correlationId;
    }

    public int EntityID { get; }
    public long TaskID { get; }
    public string Subdomain { get; }
    public Guid CorrelationId { get; }
}
}
