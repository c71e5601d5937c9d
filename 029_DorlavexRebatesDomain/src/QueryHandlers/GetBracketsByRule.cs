/*
 * Fetches the brackets stored under a single rule id. The query object carries only that id, and
 * the handler passes it straight to the bracket repository and returns the result without sorting
 * or filtering.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using Dorlavex.Rebates.CoreServices;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    internal class GetBracketsByRule : IGetBracketsByRule
    {
        public GetBracketsByRule(IBracketRepository bracketRepository)
        {
            BracketRepository = bracketRepository;
        }

        private IBracketRepository BracketRepository { get; }

        public async Task<IEnumerable<Bracket>> HandleAsync(GetBracketsByRuleQuery query)
        {
            return await BracketRepository.GetByRuleIdAsync(query.RuleId);
        }
    }

    /// <summary>
    /// Immutable query whose rule id is fixed at construction.
    /// </summary>
    public class GetBracketsByRuleQuery : IQuery<IEnumerable<Bracket>>
    {
        public GetBracketsByRuleQuery(int ruleId)
        {
            RuleId = ruleId;
        }

        public int RuleId { get; }
    }
}
