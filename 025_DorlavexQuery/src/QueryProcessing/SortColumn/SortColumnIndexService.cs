/*
 * Turns a query's saved sort column description into the index of a column in the current column
 * list. When the query cannot be matched, it keeps the view's stored SortColumn. Otherwise it
 * tries the best match, then the first measure column, then index 0.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn
{
    public class SortColumnIndexService
    {
        private IColumnDescriptionMatcher ColumnDescriptionMatcher { get; }

        public SortColumnIndexService(IColumnDescriptionMatcher columnDescriptionMatcher)
        {
            ColumnDescriptionMatcher = columnDescriptionMatcher;
        }

        public int GetSortColumnIndex(SortColumnIndexQuery query, List<ColumnDescription> columnDescriptions)
        {
            if (!query.CanDetermineSortColumnIndex())
            {
                return query.Query.View.SortColumn;
            }

            var columnMatchResult =
                ColumnDescriptionMatcher.GetBestMatch(columnDescriptions,
                    query.Query.View.SortInformation.ColumnDescription);

            if (columnMatchResult != null)
            {
                // The matcher returns an element of this same list, so IndexOf finds its position.
                return columnDescriptions.IndexOf(columnMatchResult.Column);
            }

            var firstMeasureColumn =
                columnDescriptions.FirstOrDefault(column => column.ColumnType == DescriptionColumnType.Measure);

            // This fallback applies only when the requested column was a measure. A requested
            // property column with no match ends at 0, as does an empty list.
            if (firstMeasureColumn != null &&
                query.Query.View.SortInformation.ColumnDescription.ColumnType == DescriptionColumnType.Measure)
            {
                return columnDescriptions.IndexOf(firstMeasureColumn);
            }

            return 0;
        }
    }
}
