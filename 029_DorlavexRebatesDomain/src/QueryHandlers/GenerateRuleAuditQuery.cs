/*
 * Bundles a rule with a deleted flag as a query typed to produce an AuditRule; both values are set
 * once, at construction.
 */
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    public class GenerateRuleAuditQuery : IQuery<AuditRule>
    {
        public GenerateRuleAuditQuery(Rule rule, bool isDeleted)
        {
            Rule = rule;
            IsDeleted = isDeleted;
        }

        public Rule Rule { get; }
        public bool IsDeleted { get; }
    }
}
