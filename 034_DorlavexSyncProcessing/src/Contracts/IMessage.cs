/*
 * Base message contract: entity, task and subdomain, plus a Guid CorrelationId from MassTransit's
 * CorrelatedBy.
 */
using System;
using MassTransit;

namespace Dorlavex.Sync.Processing.Contracts
{
    public interface IMessage : CorrelatedBy<Guid>
    {
        int EntityID { get; }
        long TaskID { get; }
        string Subdomain { get; }
    }
}
