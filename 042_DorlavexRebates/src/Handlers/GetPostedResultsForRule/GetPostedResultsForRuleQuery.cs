/*
 * Carries the filters for looking up posted results of one rule: an optional date range, search
 * text and the rule id.
 */
using Dorlavex.Rebates.Models;
using Shared.CQS;
using System;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Handlers.GetPostedResultsForRule
{
    public class GetPostedResultsForRuleQuery : IQuery<IEnumerable<PostedResultSummaryForBracket>>
    {
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string Search { get; set; }
        public int RuleId { get; set; }
    }
}
