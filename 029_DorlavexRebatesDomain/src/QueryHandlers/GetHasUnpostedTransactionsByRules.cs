/*
 * Works like the posted-transactions handler but for unposted ones: the query's rule ids go to the
 * calculation result repository, and its dictionary of rule id to flag is returned untouched.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetHasUnpostedTransactionsByRules : IGetHasUnpostedTransactionsByRules,
        IAsyncQueryHandler<GetHasUnpostedTransactionsByRulesQuery, IDictionary<int, bool>>
    {
        private ICalculationResultRepository CalculationResultRepository { get; }

        public GetHasUnpostedTransactionsByRules(ICalculationResultRepository calculationResultRepository)
        {
            CalculationResultRepository = calculationResultRepository;
        }

        public async Task<IDictionary<int, bool>> HandleAsync(GetHasUnpostedTransactionsByRulesQuery query)
        {
            // Awaiting here only unwraps the task; the dictionary returned is the repository's own
            // object.
            return await CalculationResultRepository.GetUnpostedTransactionsExistByRuleIdsAsync(query.RuleIds);
        }
    }
    
    public class GetHasUnpostedTransactionsByRulesQuery : IQuery<IDictionary<int, bool>>
    {
        public GetHasUnpostedTransactionsByRulesQuery(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }

        /// <summary>
        /// Rule ids to check, held as the caller's sequence.
        /// </summary>
        public IEnumerable<int> RuleIds { get; }
    }
}
