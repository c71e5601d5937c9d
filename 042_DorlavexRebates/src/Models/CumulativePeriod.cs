/*
 * A date span, optionally flagged as a partial previous period; two spans overlap unless
 * DateRangeChecker reports NoOverlap for their starts and ends.
 */
using System;
using Shared;

namespace Dorlavex.Rebates.Models
{
    public record CumulativePeriod
    {
        internal DateTime Start { get; set; }
        internal DateTime End { get; set; }
        internal bool IsPartialPreviousPeriod { get; set; }

        public bool OverlapsRange(CumulativePeriod period)
        {
            var dateRange = DateRangeChecker.Check(Start, End, period.Start, period.End);
            return dateRange != DateRangeResult.NoOverlap;
        }
    }
}
