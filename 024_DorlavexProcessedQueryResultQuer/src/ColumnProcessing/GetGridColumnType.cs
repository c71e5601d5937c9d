/*
 * Maps a DataColumn's type to a grid type name, testing boolean, date-time, number and text in
 * that order so the first match wins. Date-time columns report "Date" when asked, and unmatched
 * types give null.
 */
using System.Data;
using Shared.Extensions;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnProcessing
{
    internal static class GetGridColumnType
    {
        public static string ForColumn(DataColumn column, bool useDateOverDateTime = false)
        {
            if (column.IsTypeBoolean())
            {
                return "Boolean";
            }

            if (column.IsTypeDateTime())
            {
                return useDateOverDateTime ? "Date" : "DateTime";
            }

            if (column.IsTypeNumber())
            {
                return "Number";
            }

            if (column.IsTypeText())
            {
                return "Text";
            }

            return null;
        }
    }
}
