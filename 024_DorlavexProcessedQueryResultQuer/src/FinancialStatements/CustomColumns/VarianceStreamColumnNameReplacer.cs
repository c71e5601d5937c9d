/*
 * Replaces one variance stream token in a column name with a stream name taken from the view.
 * Names without "vStream:" pass through unchanged. ~~vStream:Current~~ becomes the view's stream,
 * and ~~vStream:N~~ is resolved 1-based first against the variance streams and then against the
 * budget mappings.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    internal static class VarianceStreamColumnNameReplacer
    {
        public static string Replace(string columnName, QueryXml query)
        {
            if (!columnName.Contains("vStream:"))
            {
                return columnName;
            }

            // The Current token takes precedence. Only the first token kind that matches is
            // replaced, and any other tokens are left in place.
            string searchString = string.Format("~~vStream:{0}~~", "Current");
            if (columnName.Contains(searchString))
            {
                return columnName.Replace(searchString, query.View.Stream);
            }

            // When the list is null the comparison is false and the loop is skipped. For example,
            // ~~vStream:2~~ matches i = 1 and takes VarianceStreams[1].Name.
            for (int i = 0; i < query.View.VarianceStreams?.Count; i++)
            {
                searchString = CreateVarianceSearchString(i);
                string replacedValue = query.View.VarianceStreams[i].Name;
                if (columnName.Contains(searchString))
                {
                    return columnName.Replace(searchString, replacedValue);
                }
            }

            // Reached only when no variance stream index matched. For example, ~~vStream:3~~ with
            // two variance streams and three budget mappings takes BudgetMappings[2].
            for (int i = 0; i < query.View.BudgetMappings?.Count; i++)
            {
                searchString = CreateVarianceSearchString(i);
                string replacedValue = query.View.BudgetMappings[i];
                if (columnName.Contains(searchString))
                {
                    return columnName.Replace(searchString, replacedValue);
                }
            }

            return columnName;
        }

        private static string CreateVarianceSearchString(int index)
        {
            return string.Format("~~vStream:{0}~~", index + 1);
        }
    }
}
