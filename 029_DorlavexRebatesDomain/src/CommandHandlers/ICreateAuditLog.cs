using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Stores one rule audit entry.
    /// </summary>
    public interface ICreateAuditLog : IAsyncCommandHandler<CreateAuditLogCommand>
    {
    }
}
