/*
 * Loads the rules for several ids in one repository call and indexes them by Id in a dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetRulesByIds : IGetRulesByIds, IAsyncQueryHandler<GetRulesByIdsQuery, IDictionary<int, Rule>>
    {
        private IRuleRepository RuleRepository { get; }

        public GetRulesByIds(IRuleRepository ruleRepository)
        {
            RuleRepository = ruleRepository;
        }

        public async Task<IDictionary<int, Rule>> HandleAsync(GetRulesByIdsQuery query)
        {
            var rules = await RuleRepository.GetByIdsAsync(query.RuleIds);
            // ToDictionary throws if two returned rules share an Id. An id with no rule is simply
            // absent, so indexing with it throws KeyNotFoundException.
            return rules.ToDictionary(r => r.Id);
        }
    }
    
    public class GetRulesByIdsQuery : IQuery<IDictionary<int, Rule>>
    {
        public GetRulesByIdsQuery(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }

        public IEnumerable<int> RuleIds { get; }
    }
}
