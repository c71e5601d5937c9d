/*
 * Decides which total option applies to a result column. Views not in Custom mode always use
 * Static. Otherwise the query column whose header equals the column name is used, and failing that
 * the column is mapped by position.
 */
using System.Data;
using System.Linq;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal
{
    internal class DetermineCustomCalculatedTotalForColumn
    {
        internal static ColumnTotalOption ForDataColumnWithQuery(DataColumn dataColumn, QueryXml query)
        {
            var isCustomView = query.View.Mode == "Custom";
            if (!isCustomView)
            {
                return ColumnTotalOption.Static;
            }

            var columnFromQuery = query.Columns.FirstOrDefault(c => c.Header == dataColumn.ColumnName);
            if (columnFromQuery != null)
            {
                return columnFromQuery.CustomCalculatedTotal;
            }

            var columnIndex = dataColumn.Ordinal;
            // First throws when no property list matches the view's dimension.
            var propertiesForFinalDimension = query.View.PropertyLists.First(properties => properties.Dimension == query.View.Dimension);
            // The position is offset by the property column count, counted as at least one; for
            // example, with two properties, ordinal 5 maps to query column 3. An index outside the
            // query's columns gives Static.
            var lastPropertyCount = propertiesForFinalDimension.Properties.Count == 0
                ? 1
                : propertiesForFinalDimension.Properties.Count;

            var indexOfColumnFromQuery = columnIndex - lastPropertyCount;
            if (indexOfColumnFromQuery >= query.Columns.Count || indexOfColumnFromQuery < 0)
            {
                return ColumnTotalOption.Static;
            }

            return query.Columns[indexOfColumnFromQuery].CustomCalculatedTotal;
        }
    }
}
