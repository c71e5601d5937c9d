/*
 * Fetches inclusions for a set of rules in one repository call and groups them into a lookup by
 * each restriction's RebateID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetInclusionsByRules : IGetInclusionsByRules,
        IAsyncQueryHandler<GetInclusionsByRulesQuery, ILookup<int,Restriction>>
    {
        private IInclusionRepository InclusionRepository { get; }

        public GetInclusionsByRules(IInclusionRepository inclusionRepository)
        {
            InclusionRepository = inclusionRepository;
        }

        public async Task<ILookup<int, Restriction>> HandleAsync(GetInclusionsByRulesQuery query)
        {
            var inclusions = await InclusionRepository.GetByRuleIdsAsync(query.RuleIds);

            // Indexing the lookup with an id that had no rows returns an empty sequence, so
            // callers can read any requested rule id without a key check.
            return inclusions.ToLookup(b => b.RebateID);
        }
    }
    
    public class GetInclusionsByRulesQuery : IQuery<ILookup<int, Restriction>>
    {
        public IEnumerable<int> RuleIds { get; }

        public GetInclusionsByRulesQuery(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }
    }
}
