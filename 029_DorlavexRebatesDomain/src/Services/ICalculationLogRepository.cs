using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Removes the calculation log rows of rules.
    /// </summary>
    public interface ICalculationLogRepository
    {
        Task DeleteByRuleIdAsync(int ruleId);
    }
}
