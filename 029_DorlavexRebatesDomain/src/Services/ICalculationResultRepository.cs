/*
 * Posted and unposted transactions are deleted per rule, and their existence is checked over many
 * rule ids in one call. A separate existence check works per bracket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Checks and removes the posted and unposted transactions that calculations produced.
    /// </summary>
    public interface ICalculationResultRepository
    {
        Task DeletePostedTransactionsByRuleIdAsync(int ruleId);
        Task DeleteUnpostedTransactionsByRuleIdAsync(int ruleId);
        /// <summary>
        /// The batched checks answer with an int-to-bool dictionary instead of one call per id.
        /// </summary>
        Task<IDictionary<int, bool>> GetPostedTransactionsExistByRuleIdsAsync(IEnumerable<int> ruleIds);
        Task<bool> GetTransactionsExistForBracketAsync(int bracketId);
        Task<IDictionary<int, bool>> GetUnpostedTransactionsExistByRuleIdsAsync(IEnumerable<int> ruleIds);
    }
}
