/*
 * Query object carrying a RuleId, typed to return UnpostedResultSummaryForBracket items.
 */
using System.Collections.Generic;
using Dorlavex.Rebates.Models;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers.GetUnpostedResultsForRule
{
    public class GetUnpostedResultsForRuleQuery : IQuery<IEnumerable<UnpostedResultSummaryForBracket>>
    {
        public int RuleId { get; set; }
    }
}
