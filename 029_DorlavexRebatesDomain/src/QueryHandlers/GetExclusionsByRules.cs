/*
 * Fetches exclusions for many rules in one repository call and groups the returned restrictions
 * into a lookup keyed by each restriction's RebateID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetExclusionsByRules : IGetExclusionsByRules, IAsyncQueryHandler<GetExclusionsByRulesQuery, ILookup<int,Restriction>>
    {
        private IExclusionRepository ExclusionRepository { get; }

        public GetExclusionsByRules(IExclusionRepository exclusionRepository)
        {
            ExclusionRepository = exclusionRepository;
        }

        public async Task<ILookup<int, Restriction>> HandleAsync(GetExclusionsByRulesQuery query)
        {
            var exclusions = await ExclusionRepository.GetByRuleIdsAsync(query.RuleIds);

            // Rebate ids 5, 5 and 7 give lookup[5] with two entries and lookup[7] with one; an id
            // with no exclusions reads as an empty sequence, not an error.
            return exclusions.ToLookup(b => b.RebateID);
        }
    }

    public class GetExclusionsByRulesQuery : IQuery<ILookup<int, Restriction>>
    {
        /// <summary>
        /// Stored as passed, not copied, so it is enumerated only when the repository reads it.
        /// </summary>
        public IEnumerable<int> RuleIds { get; }

        public GetExclusionsByRulesQuery(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }
    }
}
