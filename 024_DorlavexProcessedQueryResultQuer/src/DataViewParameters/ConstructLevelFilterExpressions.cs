/*
 * Turns a map of level number to entity value into filter expressions of the form [level]='value',
 * one per entry in the map's enumeration order. A null map yields null rather than an empty list.
 */
using System.Collections.Generic;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.DataViewParameters
{
    internal static class ConstructLevelFilterExpressions
    {
        public static IReadOnlyList<string> Construct(IDictionary<int, string> levelToEntityValue)
        {
            if (levelToEntityValue == null)
            {
                return null;
            }

            var expressions = new List<string>();

            foreach (var level in levelToEntityValue)
            {
                // Single quotes are doubled so the value stays inside the quoted literal. For
                // example, key 2 and value A'B give " [2]='A''B' ", including the surrounding
                // spaces.
                expressions.Add($" [{level.Key}]='{GetEntityAsExpressionValue(level.Value)}' ");
            }

            return expressions;
        }

        private static string GetEntityAsExpressionValue(string entityValue)
        {
            return entityValue.Replace("'", "''");
        }
    }
}
