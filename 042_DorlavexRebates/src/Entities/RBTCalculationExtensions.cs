/*
 * Appends a status entry stamped with the current UTC time to a calculation's log, optionally tied
 * to a rule through MasterHeaderID.
 */
using System;

namespace Dorlavex.Rebates.Entities
{
    public static class RBTCalculationExtensions
    {
        public static void AddLogEntry(this RBTCalculation calculation, string status, int? ruleId = null)
        {
            calculation.RBTCalculationLogs.Add(new RBTCalculationLog
            {
                CalculationID = calculation.ID,
                DateTime = DateTime.UtcNow,
                Status = status,
                MasterHeaderID = ruleId,
            });
        }
    }
}
