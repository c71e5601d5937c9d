/*
 * Reports, per rule id, whether posted transactions exist. It passes the query's rule ids to the
 * calculation result repository and returns that dictionary as it is. The handler adds no entries
 * of its own, so the repository alone sets which ids appear as keys.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetHasPostedTransactionsByRules : IGetHasPostedTransactionsByRules,
        IAsyncQueryHandler<GetHasPostedTransactionsByRulesQuery, IDictionary<int, bool>>
    {
        private ICalculationResultRepository CalculationResultRepository { get; }

        public GetHasPostedTransactionsByRules(ICalculationResultRepository calculationResultRepository)
        {
            CalculationResultRepository = calculationResultRepository;
        }

        public async Task<IDictionary<int, bool>> HandleAsync(GetHasPostedTransactionsByRulesQuery query)
        {
            return await CalculationResultRepository.GetPostedTransactionsExistByRuleIdsAsync(query.RuleIds);
        }
    }
    
    public class GetHasPostedTransactionsByRulesQuery : IQuery<IDictionary<int, bool>>
    {
        public GetHasPostedTransactionsByRulesQuery(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }

        /// <summary>
        /// The rule ids to check, passed along without copying.
        /// </summary>
        public IEnumerable<int> RuleIds { get; }
    }
}
