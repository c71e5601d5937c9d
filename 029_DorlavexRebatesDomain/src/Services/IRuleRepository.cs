/*
 * Rules are read by id, by parent rule or by project, singly or batched, and are inserted, updated
 * and deleted one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Stores rules: the rule header, its detail row and its bracket settings.
    /// </summary>
    public interface IRuleRepository
    {
        Task DeleteAsync(int ruleId);
        Task<Rule> GetByIdAsync(int ruleId);
        Task<IEnumerable<Rule>> GetByIdsAsync(IEnumerable<int> ruleIds);
        /// <summary>
        /// Reads the rules under a parent rule. RebateType.Child rules take their brackets from
        /// their parent.
        /// </summary>
        Task<IEnumerable<Rule>> GetByParentRuleIdAsync(int parentRuleId);
        Task<IEnumerable<Rule>> GetByProjectIdAsync(int projectId);
        Task<IEnumerable<Rule>> GetByProjectIdsAsync(IEnumerable<int> projectIds);
        /// <summary>
        /// Answers for many ids in a single call as an int-to-int dictionary.
        /// </summary>
        Task<IDictionary<int, int>> GetProjectIdsForRuleIds(IEnumerable<int> ruleIds);
        /// <summary>
        /// Takes no filter argument, unlike every other read here.
        /// </summary>
        Task<IEnumerable<RuleBasicPropertiesForValidation>> GetRuleBasicPropertiesForValidation();
        Task<int> InsertAsync(Rule rule);
        Task UpdateAsync(Rule rule);
    }
}
