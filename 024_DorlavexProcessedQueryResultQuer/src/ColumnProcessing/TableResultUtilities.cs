/*
 * Builds a code column heading; for example, "Code" and "Region" give "Code (Region)".
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnProcessing
{
    internal static class TableResultUtilities
    {
        public static string GetCodeColumnNameWithDimension(string name, string dimensionName)
        {
            return $"{name} ({dimensionName})";
        }
    }
}
