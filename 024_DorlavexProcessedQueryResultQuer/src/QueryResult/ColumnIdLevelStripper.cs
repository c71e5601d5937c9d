/*
 * Removes a leading level marker of the form "N|" from a column ID and leaves IDs without one
 * unchanged.
 */
using System;
using System.Text.RegularExpressions;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult
{
    internal static class ColumnIdLevelStripper
    {
        public static string StripAnyLevelMarker(string columnID)
        {
            // Levels 1 to 6 are tried in ascending order, and each strips at most one prefix:
            // "1|2|Sales" becomes "2|Sales" and then "Sales", while "2|1|Sales" stops at
            // "1|Sales".
            for (var i = 1; i <= 6; i++)
            {
                columnID = StripLevelMarker(columnID, i);
            }

            return columnID;
        }

        public static string StripLevelMarker(string columnID, int? level)
        {
            if (!level.HasValue)
            {
                return columnID;
            }

            var levelPrefix = $"{level}|";

            if (!columnID.StartsWith(levelPrefix))
            {
                return columnID;
            }

            var regex = new Regex(Regex.Escape(levelPrefix));

            return regex.Replace(columnID, "", 1);
        }
    }
}
