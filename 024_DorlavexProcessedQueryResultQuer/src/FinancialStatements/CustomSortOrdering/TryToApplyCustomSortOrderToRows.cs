/*
 * Reorders the rows of one grouping level by a custom order read from JSON, keyed by group name.
 * It returns the rows unchanged when no order applies.
 */
using Newtonsoft.Json;
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomSortOrdering
{
    internal class TryToApplyCustomSortOrderToRows : IQueryHandler<ApplyCustomSortOrderToRowsQuery, IEnumerable<DataRow>>
    {
        public IEnumerable<DataRow> Handle(ApplyCustomSortOrderToRowsQuery query)
        {
            var orderDictionary = query.CustomSortOrderDictionary;
            var currentIndex = query.CurrentLevelIndex;

            // With no entry for this level, or no rows, the input comes back as given.
            if (!orderDictionary.ContainsKey(currentIndex) || !query.DataRows.Any()) return query.DataRows;
            
            // The JSON maps each group name to its values, listed in the wanted order.
            var sortOrderForCurrentLevel = JsonConvert
                               .DeserializeObject<Dictionary<string, List<string>>>(orderDictionary[currentIndex]);

                // Only the first row is checked: the group is the one cell value that matches a
                // key.
                var groupName = GetTopLevelGroupNameFromTable(query.DataRows.First(), sortOrderForCurrentLevel.Keys.ToList());

                if (sortOrderForCurrentLevel.ContainsKey(groupName))
                {
                    // OrderBy is stable, so rows with equal rank keep their input order.
                    return query.DataRows.OrderBy(dataRow => IndexOfDimensionValueInCustomSortOrder(sortOrderForCurrentLevel[groupName],
                        dataRow.ItemArray[currentIndex].ToString()));
                }

            return query.DataRows;
        }
        private static int IndexOfDimensionValueInCustomSortOrder(List<string> sortOrder, string rowName)
        {
            var index = sortOrder.IndexOf(rowName);

            // Values missing from the list rank after all listed ones. For the list [A, B], A is
            // 0, B is 1 and C is 2.
            return index is -1 ?
                sortOrder.Count() :
                index;
        }

        private static string GetTopLevelGroupNameFromTable(DataRow dataRow, List<string> sortOrderKeys)
        {
            var intersect = dataRow.ItemArray.Select(i => i.ToString())
                       .Intersect(sortOrderKeys).ToList();

            // When no cell matches, or several do, the result is string.Empty and not a guessed
            // name.
            return intersect.Count != 1 ? string.Empty : intersect.Single();
        }
    }
}
