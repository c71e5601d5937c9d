/*
 * Removes calculation-to-rule links, and looks up or soft-deletes a rule's latest unposted
 * calculation and its rule result. Each soft delete takes the acting username.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Manages the links between calculations and rules.
    /// </summary>
    public interface ICalculationRepository
    {
        Task DeleteAssociationsToRuleAsync(int ruleId);
        Task<bool> GetCalculationRuleResultsExistForCalculationIdAsync(int calculationId);
        Task<int?> GetLatestUnpostedCalculationIdByRuleIdAsync(int ruleId);
        /// <summary>
        /// The calculation and its rule result are soft-deleted by separate calls, so a caller
        /// wanting both must make both.
        /// </summary>
        Task SoftDeleteLatestUnpostedCalculationForRuleIdAsync(int ruleId, string username);
        Task SoftDeleteLatestUnpostedCalculationRuleResultForRuleIdAsync(int ruleId, string username);
    }
}
