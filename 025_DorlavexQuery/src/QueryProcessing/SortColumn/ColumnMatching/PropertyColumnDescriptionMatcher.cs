/*
 * Scores 1 each for equal level and equal dimension, giving 0 to 2, and 0 for a null comparison.
 * The property name itself is not compared here.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching
{
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    public class PropertyColumnDescriptionMatcher
    {
        public int GetMatchScore(PropertyColumnDescription description, PropertyColumnDescription comparison)
        {
            var matchScore = 0;

            if (comparison == null)
            {
                return matchScore;
            }

            if (description.Level == comparison.Level)
            {
                matchScore += 1;
            }

            if (description.Dimension == comparison.Dimension)
            {
                matchScore += 1;
            }

            return matchScore;
        }
    }
}
