/*
 * Returns the inclusion restrictions of one rule from the inclusion repository, selected by the
 * query's RuleId; it is the inclusion counterpart of the single-rule exclusion handler.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetInclusionsByRule : IGetInclusionsByRule,
        IAsyncQueryHandler<GetInclusionsByRuleQuery, IEnumerable<Restriction>>
    {
        private IInclusionRepository InclusionRepository { get; }

        public GetInclusionsByRule(IInclusionRepository inclusionRepository)
        {
            InclusionRepository = inclusionRepository;
        }

        public async Task<IEnumerable<Restriction>> HandleAsync(GetInclusionsByRuleQuery query)
        {
            return await InclusionRepository.GetByRuleIdAsync(query.RuleId);
        }
    }
    
    /// <summary>
    /// Query object whose only state is the rule id, set once in the constructor.
    /// </summary>
    public class GetInclusionsByRuleQuery : IQuery<IEnumerable<Restriction>>
    {
        public GetInclusionsByRuleQuery(int ruleId)
        {
            RuleId = ruleId;
        }

        public int RuleId { get; }
    }
}
