/*
 * Fetches one rule by the query's RuleId from the rule repository and returns the result without
 * checks or changes.
 */
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetRuleById : IGetRuleById, IAsyncQueryHandler<GetRuleByIdQuery, Rule>
    {
        private IRuleRepository RuleRepository { get; }

        public GetRuleById(IRuleRepository ruleRepository)
        {
            RuleRepository = ruleRepository;
        }

        public async Task<Rule> HandleAsync(GetRuleByIdQuery query)
        {
            return await RuleRepository.GetByIdAsync(query.RuleId);
        }
    }
    
    /// <summary>
    /// Query carrying only the rule id.
    /// </summary>
    public class GetRuleByIdQuery : IQuery<Rule>
    {
        public GetRuleByIdQuery(int ruleId)
        {
            RuleId = ruleId;
        }

        public int RuleId { get; }
    }
}
