/*
 * Pairs a set of per-bracket results with the single bracket marked as final.
 */
using System.Collections.Generic;

namespace Dorlavex.Rebates.Models
{
    public class CalculationPeriodResult
    {
        public CalculationBracket FinalBracket { get; set; }
        public IEnumerable<CalculationBracketResult> BracketResults { get; set; }
    }
}
