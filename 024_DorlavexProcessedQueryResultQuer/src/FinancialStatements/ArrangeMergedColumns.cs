/*
 * Reorders a table's columns so each column with a MergedWith ID sits right after the column it
 * names, while the other columns keep their order. Handle then stores the new list in Columns.
 */
using System;
using System.Collections.Generic;
using static Dorlavex.Models.TableResult;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    using TableResult = Models.TableResult;

    internal class ArrangeMergedColumns : ICommandHandler<TableResult>
    {
        public void Handle(TableResult tableResult)
        {
            tableResult.Columns = GetColumnsInOrder(tableResult.Columns);
        }

        private List<Column> GetColumnsInOrder(IList<Column> columns)
        {
            var newList = new List<Column>();
            foreach (var column in columns)
            {
                if (column.MergedWith == null)
                {
                    newList.Add(column);
                    continue;
                }
                InsertColumnAfterMergedColumn(column, newList);
            }
            return newList;
        }

        private void InsertColumnAfterMergedColumn(Column toAdd, List<Column> list)
        {
            Predicate<Column> isMergedColumn = c => c.ID == toAdd.MergedWith;
            var index = list.FindIndex(isMergedColumn);
            // Each merged column goes directly after its target, so A, B (merged with A), C
            // (merged with A) becomes A, C, B. If the target is not placed yet, the index is -1
            // and the column goes first.
            list.Insert(index + 1, toAdd);
        }
    }
}
