/*
 * Scores two period descriptions from 0 to 12: 10 for equal type, plus 1 each for equal
 * placeholder and equal offset. A null comparison scores 0.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching
{
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    public class PeriodDescriptionMatcher
    {
        public int GetMatchScore(PeriodDescription description, PeriodDescription comparison)
        {
            var matchScore = 0;

            if (comparison == null)
            {
                return matchScore;
            }

            // Differing period type ids end scoring at 0, so a matching placeholder or offset
            // across period types earns nothing.
            if (description.PeriodTypeId != comparison.PeriodTypeId)
            {
                return matchScore;
            }

            if (description.Type == comparison.Type)
            {
                matchScore += 10;
            }

            if (description.Placeholder == comparison.Placeholder)
            {
                matchScore += 1;
            }

            if (description.Offset == comparison.Offset)
            {
                matchScore += 1;
            }

            return matchScore;
        }
    }
}
