/*
 * Answers a query for the exclusions of one rule by passing its RuleId to the exclusion repository
 * and returning the restrictions unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    /// <summary>
    /// Internal, so other assemblies reach it only through the interfaces it implements.
    /// </summary>
    class GetExclusionsByRule : IGetExclusionsByRule, IAsyncQueryHandler<GetExclusionsByRuleQuery, IEnumerable<Restriction>>
    {
        private IExclusionRepository ExclusionRepository { get; }

        public GetExclusionsByRule(IExclusionRepository exclusionRepository)
        {
            ExclusionRepository = exclusionRepository;
        }

        public async Task<IEnumerable<Restriction>> HandleAsync(GetExclusionsByRuleQuery query)
        {
            return await ExclusionRepository.GetByRuleIdAsync(query.RuleId);
        }
    }

    /// <summary>
    /// Immutable query holding the single rule id to look up.
    /// </summary>
    public class GetExclusionsByRuleQuery : IQuery<IEnumerable<Restriction>>
    {
        public int RuleId { get; }

        public GetExclusionsByRuleQuery(int ruleId)
        {
            RuleId = ruleId;
        }
    }
}
