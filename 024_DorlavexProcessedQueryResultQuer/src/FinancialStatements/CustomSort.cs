/*
 * Orders one level's rows, first by the custom sort order configured for that level and then, for
 * trial balance queries, by repositioning rows at level 1. At level 1 of a trial balance, the
 * Total row moves to the top when IsFSTrialBalance2 is set. Rows named after any non-total
 * statement detail move to the bottom and keep their current relative order.
 */
using Newtonsoft.Json;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Data;
using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    public static class CustomSort
    {
        public static IEnumerable<DataRow> Process(StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies fsDeps, IDictionary<int, string> customSortOrders, QueryXml queryXml, int level, IEnumerable<DataRow> originalRows)
        {
            IEnumerable<DataRow> sortedRows = new TryToApplyCustomSortOrderToRows().Handle(new ApplyCustomSortOrderToRowsQuery
            {
                Level = level,
                CustomSortOrderDictionary = customSortOrders,
                DataRows = originalRows,
            });

            if (queryXml.IsTrialBalance())
            {
                sortedRows = ProcessTrialBalance(fsDeps, level, sortedRows);
            }

            return sortedRows;
        }

        public static IEnumerable<DataRow> ProcessTrialBalance(StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies fsDeps, int level, IEnumerable<DataRow> rows)
        {
            if (level != 1)
            {
                return rows;
            }
            var updatedRows = rows.ToList();
            DataRow totalRow;
            if (fsDeps.Flags.IsFSTrialBalance2)
            {
                // The row's first column is compared as a string with the language resource's
                // Total text. SingleOrDefault throws if more than one row matches.
                totalRow = updatedRows.SingleOrDefault(row => row[0].ToString() == Language.Total);
                if (totalRow != null)
                {
                    updatedRows.Remove(totalRow);
                    updatedRows.Insert(0, totalRow);
                }
            }

            // Total is excluded here, so a Total row moved to the top stays there. This lazy query
            // is re-evaluated for every row checked below.
            var currentYearEarningNames =
                fsDeps.Statement.Details
                    .Where(d => d.Name != Language.Total)
                    .Select(d => d.Name);
            // ToArray takes a snapshot of the matching rows before RemoveAll, so they can be
            // appended again in their already sorted order.
            var detailsToMoveToTheBottom =
                updatedRows.Where(row => currentYearEarningNames.Contains(row[0].ToString())).ToArray();

            updatedRows.RemoveAll(row => currentYearEarningNames.Contains(row[0].ToString()));
            updatedRows.AddRange(detailsToMoveToTheBottom);

            return updatedRows;
        }
    }
}
