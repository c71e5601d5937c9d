/*
 * Inclusions and exclusions share this contract, and IInclusionRepository and IExclusionRepository
 * add no members of their own. A rule's restriction set is read, created, replaced or deleted as a
 * whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Stores one kind of rule restriction (inclusions or exclusions).
    /// </summary>
    public interface IRestrictionRepository
    {
        Task CreateRestrictionsForRule(int ruleId, IEnumerable<Restriction> restrictions);
        Task DeleteByRuleIdAsync(int ruleId);
        Task<IEnumerable<Restriction>> GetByRuleIdAsync(int ruleId);
        Task<IEnumerable<Restriction>> GetByRuleIdsAsync(IEnumerable<int> ruleIds);
        Task UpdateRestrictionsForRule(int ruleId, IEnumerable<Restriction> restrictions);
    }
}
