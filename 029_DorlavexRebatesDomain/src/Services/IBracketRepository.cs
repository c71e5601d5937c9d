/*
 * Brackets are read, created, replaced and deleted as a whole set per rule id. One read takes
 * several rule ids at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Stores the brackets of rules.
    /// </summary>
    public interface IBracketRepository
    {
        Task CreateBracketsForRuleAsync(int ruleId, IEnumerable<Bracket> brackets);
        Task DeleteByRuleIdAsync(int ruleId);
        Task<IEnumerable<Bracket>> GetByRuleIdAsync(int ruleId);
        /// <summary>
        /// Batch form of GetByRuleIdAsync, which returns the brackets of many rules from a single
        /// call.
        /// </summary>
        Task<IEnumerable<Bracket>> GetByRuleIdsAsync(IEnumerable<int> ruleIds);
        Task UpdateBracketsForRuleAsync(int ruleId, IEnumerable<Bracket> brackets);
    }
}
