/*
 * Picks the one column description in a list that best fits a requested one, scoring every
 * candidate with ColumnDescriptionMatcher.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching
{
    public class ColumnDescriptionCollectionMatcher : IColumnDescriptionMatcher
    {
        private ColumnDescriptionMatcher ColumnDescriptionMatcher { get; }

        public ColumnDescriptionCollectionMatcher()
        {
            ColumnDescriptionMatcher = new ColumnDescriptionMatcher();
        }

        public ColumnMatchResult GetBestMatch(IEnumerable<ColumnDescription> descriptionCollection,
            ColumnDescription descriptionToMatch)
        {
            // OrderByDescending is stable, so among equal top scores the earliest candidate wins.
            // Candidates scoring 0 are dropped, so an empty list, or one where nothing scores,
            // gives null.
            return descriptionCollection.Select(comparison => ColumnDescriptionMatcher.Match(descriptionToMatch, comparison))
                .OrderByDescending(m => m.MatchScore).Where(m => m.MatchScore > 0).FirstOrDefault();
        }
    }
}
