/*
 * Groups columns into one list per distinct level, each list holding the columns shown at that
 * level once merges are applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Models.ProcessedQueryResult;

namespace Dorlavex.Exports.Workbooks
{
    public static class GetColumnsByLevel
    {
        public static IDictionary<int, IList<IColumn>> Get(IEnumerable<IColumn> columns)
        {
            var levelsDistinct = columns.Select(c => c.Level).Distinct();

            var result = new Dictionary<int, IList<IColumn>>();

            foreach (var distinctLevel in levelsDistinct)
            {
                // Levels are distinct, so Add never meets a duplicate key.
                result.Add(distinctLevel, GetColumnsForLevel(columns, distinctLevel));
            }

            return result;
        }

        /// <summary>
        /// Keeps columns that are unmerged or sit at this level, then drops any column named as
        /// MergedWith by a kept column, so the merged column takes its target's place.
        /// </summary>
        private static IList<IColumn> GetColumnsForLevel(IEnumerable<IColumn> columns, int level)
        {
            var visibleColumns = columns.Where(c => (c.MergedWith == null || c.Level == level));

            var columnsThatHaveAbsorbedOthers = new HashSet<string>();
            foreach (var column in visibleColumns)
            {
                var mergedWith = column.MergedWith;
                if (mergedWith != null)
                {
                    columnsThatHaveAbsorbedOthers.Add(mergedWith);
                }
            }

            return visibleColumns.Where(c => !columnsThatHaveAbsorbedOthers.Contains(c.ID)).ToList();
        }
    }
}
