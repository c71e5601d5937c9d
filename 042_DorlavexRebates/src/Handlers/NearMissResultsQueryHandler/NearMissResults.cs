/*
 * Carries the five nullable figures NearMissResultsQueryHandler computes: rebate so far, current
 * bracket maximum, next bracket minimum, distance and progress.
 */
namespace Dorlavex.Rebates.Handlers.NearMissResultsQueryHandler
{
    public class NearMissResults
    {
        public decimal? CurrentRebateAmount { get; set; }
        public decimal? DistanceToNextBracket { get; set; }
        public decimal? MaxRebateOnCurrentBracket { get; set; }
        public decimal? MinRebateOnNextBracket { get; set; }
        public decimal? PercentageOfBracket { get; set; }
    }
}
