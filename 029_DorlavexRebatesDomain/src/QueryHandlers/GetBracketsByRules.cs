/*
 * Batch form of the single-rule bracket query: one repository call fetches the brackets for all
 * the given rule ids, and the handler then groups them by RuleId.
 */
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.CoreServices;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    internal class GetBracketsByRules : IGetBracketsByRules
    {
        public GetBracketsByRules(IBracketRepository bracketRepository)
        {
            BracketRepository = bracketRepository;
        }

        private IBracketRepository BracketRepository { get; }

        public async Task<ILookup<int, Bracket>> HandleAsync(GetBracketsByRulesQuery query)
        {
            var ruleBrackets = await BracketRepository.GetByRuleIdsAsync(query.RuleIds);
            // Indexing the lookup with a rule that has no brackets returns an empty sequence
            // rather than throwing. Brackets for rules 3, 3 and 7 give lookup[3] two items and
            // lookup[5] none.
            return ruleBrackets.ToLookup(b => b.RuleId);
        }
    }

    public class GetBracketsByRulesQuery : IQuery<ILookup<int, Bracket>>
    {
        public GetBracketsByRulesQuery(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }

        public IEnumerable<int> RuleIds { get; }
    }
}
