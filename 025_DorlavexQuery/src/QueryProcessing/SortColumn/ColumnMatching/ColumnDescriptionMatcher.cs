/*
 * Scores how closely a candidate column description fits a requested one. A matching column type
 * adds 500 plus a type-specific score from the property or measure sub-matcher, and a matching
 * name adds another 500. The result carries the score and the candidate, which
 * ColumnDescriptionCollectionMatcher ranks.
 */
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching
{
    public class ColumnDescriptionMatcher
    {
        private MeasureColumnDescriptionMatcher MeasureColumnDescriptionMatcher { get; }
        private PropertyColumnDescriptionMatcher PropertyColumnDescriptionMatcher { get;  }

        public ColumnDescriptionMatcher()
        {
            MeasureColumnDescriptionMatcher = new MeasureColumnDescriptionMatcher();
            PropertyColumnDescriptionMatcher = new PropertyColumnDescriptionMatcher();
        }

        public ColumnMatchResult Match(ColumnDescription description, ColumnDescription comparison)
        {
            var matchScore = 0;
            // A null candidate scores 0 and comes back with a null Column, so the collection
            // matcher drops it.
            if (comparison != null)
            {
                if (comparison.ColumnType == description.ColumnType)
                {
                    matchScore += 500;
                    matchScore += GetMatchScore(description, comparison);
                }

                // String == is ordinal and case-sensitive. Example: same type with sub-score s and
                // same name gives 1000 + s, while same name with a different type gives 500.
                if (comparison.Name == description.Name)
                {
                    matchScore += 500;
                }
            }

            return new ColumnMatchResult()
            {
                MatchScore = matchScore,
                Column = comparison
            };
        }

        /// <summary>
        /// The sub-score is taken only when the requested description carries the detail object for
        /// its own type, otherwise it is 0. The candidate's detail object is passed on as is.
        /// </summary>
        private int GetMatchScore(ColumnDescription description, ColumnDescription possibleOption)
        {
            switch (description.ColumnType)
            {
                case DescriptionColumnType.Property 
                    when description.PropertyColumnDescription != null:
                        return PropertyColumnDescriptionMatcher.GetMatchScore(description.PropertyColumnDescription, possibleOption.PropertyColumnDescription);
                case DescriptionColumnType.Measure 
                    when description.MeasureColumnDescription != null:
                        return MeasureColumnDescriptionMatcher.GetMatchScore(description.MeasureColumnDescription, possibleOption.MeasureColumnDescription);
                default:
                    return 0;
            }
        }
    }
}
