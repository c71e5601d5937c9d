/*
 * Inputs to NearMissResultsQueryHandler: running totals, the final and next brackets, whether the
 * rebate is retrospective, and unposted results used when no period-to-date amount exists.
 */
using System.Collections.Generic;
using Dorlavex.Rebates.Models;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers.NearMissResultsQueryHandler
{
    public class NearMissResultsQuery : IQuery<NearMissResults>
    {
        public decimal? CumulativePeriodToDateAmount { get; set; }
        public decimal? CalculatedTotal { get; set; }
        public CalculationBracket FinalBracket { get; set; }
        public bool IsRetrospective { get; set; }
        public CalculationBracket NextBracket { get; set; }
        public IEnumerable<CalculationBracketResult> UnpostedTransactions { get; set; }
    }
}
