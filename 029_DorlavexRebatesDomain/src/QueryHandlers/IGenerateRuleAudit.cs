/*
 * Builds the AuditRule for a rule from a GenerateRuleAuditQuery, asynchronously, through the
 * shared query handler contract.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    public interface IGenerateRuleAudit : IAsyncQueryHandler<GenerateRuleAuditQuery, AuditRule>
    {
    }
}
