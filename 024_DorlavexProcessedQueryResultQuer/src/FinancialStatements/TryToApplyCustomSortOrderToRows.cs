/*
 * Sorts a level's rows by a custom order stored as JSON that maps a group name to an ordered list
 * of values. The group is found from the first row, as the single distinct value in that row that
 * equals a group name. Rows are then ordered by where their value in column level - 1 falls in
 * that group's list. With no rows, no entry for the level, or no matching group, the rows are
 * returned unchanged.
 */
using Newtonsoft.Json;
using Shared.CQS;
using Shared.Extensions;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    internal class TryToApplyCustomSortOrderToRows : IQueryHandler<ApplyCustomSortOrderToRowsQuery, IEnumerable<DataRow>>
    {
        public IEnumerable<DataRow> Handle(ApplyCustomSortOrderToRowsQuery query)
        {
            IDictionary<int, string> customSortOrderDictionary = query.CustomSortOrderDictionary;
            int level = query.Level;

            // CustomSortOrderDictionary is dereferenced without a null check, so it must be
            // non-null.
            if (!query.DataRows.Any() || !customSortOrderDictionary.TryGetValue(level, out string customSortOrder))
            {
                return query.DataRows;
            }

            Dictionary<string, List<string>> customSortOrderGroupAndKeys =
                JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(customSortOrder);
            DataRow firstDataRow = query.DataRows.First();
            string topLevelGroupName = GetTopLevelGroupNameFromTable(firstDataRow, customSortOrderGroupAndKeys.Keys.ToList());

            if (customSortOrderGroupAndKeys.TryGetValue(topLevelGroupName, out List<string> sortOrder))
            {
                // Level is 1-based, so level 2 reads ItemArray[1]. OrderBy is stable and deferred:
                // rows with equal positions keep their order, and sorting runs when the result is
                // enumerated.
                return query.DataRows.OrderBy(dataRow => IndexOfDimensionValueInCustomSortOrder(sortOrder, dataRow.ItemArray[level - 1].ToString()));
            }

            return query.DataRows;
        }

        private static int IndexOfDimensionValueInCustomSortOrder(List<string> sortOrder, string rowName)
        {
            var indexOfValue = sortOrder.IndexOf(rowName);
            // Unlisted values sort after all listed ones. For example, with order [B, A], B gives
            // 0, A gives 1 and C gives 2.
            return indexOfValue != -1 ? indexOfValue : sortOrder.Count;
        }

        private static string GetTopLevelGroupNameFromTable(DataRow dataRow, List<string> sortOrderKeys)
        {
            List<string> rowValues = dataRow.ItemArray.Select(i => i.ToString()).ToList();
            // Intersect removes duplicates, so a group name repeated in the row counts once. Zero
            // or several distinct matches give an empty group name.
            List<string> allValidRowEntries = rowValues.Intersect(sortOrderKeys).ToList();

            if (allValidRowEntries.Count != 1)
            {
                return string.Empty;
            }
            return allValidRowEntries.Single();
        }
    }
}
