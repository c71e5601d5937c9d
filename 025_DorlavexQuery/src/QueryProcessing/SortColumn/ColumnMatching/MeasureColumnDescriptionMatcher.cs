/*
 * Scores how well one measure column description matches another. Equal column type and equal
 * measure type add 10 each, and equal stream and equal group add 1 each.
 * PeriodDescriptionMatcher's score is added when the description has a period. Both types matching
 * with nothing else gives 20, and a full match with periods gives 34.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching
{
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    public class MeasureColumnDescriptionMatcher
    {
        private PeriodDescriptionMatcher PeriodDescriptionMatcher { get; }

        public MeasureColumnDescriptionMatcher()
        {
            PeriodDescriptionMatcher = new PeriodDescriptionMatcher();
        }

        public int GetMatchScore(MeasureColumnDescription description, MeasureColumnDescription comparison)
        {
            var matchScore = 0;

            // A null comparison scores 0, while the description itself is dereferenced and must
            // not be null.
            if (comparison == null)
            {
                return matchScore;
            }

            if (description.MeasureColumnType == comparison.MeasureColumnType)
            {
                matchScore += 10;
            }

            if (description.MeasureType == comparison.MeasureType)
            {
                matchScore += 10;
            }

            if (description.Stream == comparison.Stream)
            {
                matchScore += 1;
            }

            if (description.Group == comparison.Group)
            {
                matchScore += 1;
            }

            if (description.Period != null)
            {
                matchScore += PeriodDescriptionMatcher.GetMatchScore(description.Period, comparison.Period);
            }

            return matchScore;
        }
    }
}
