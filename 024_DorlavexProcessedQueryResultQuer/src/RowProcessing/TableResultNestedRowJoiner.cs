/*
 * Builds the tree of a nested result by attaching each row to the Rows list of its parent one
 * level up, starting from the level-1 rows. A row is a child when its value under the parent's
 * level number equals the parent's "level|Code" value and its values for all lower level numbers
 * equal the parent's. Each attached child's Index is renumbered from 0 within its parent.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Models;
using Shared.Threading;
using System;
using System.Linq.Expressions;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing
{
    public class TableResultNestedRowJoiner
    {
        /// <summary>
        /// allLevelRows must contain level 1.
        /// </summary>
        public void JoinRows(Dictionary<int, List<TableResult.Row>> allLevelRows, ICancellationToken cancellationToken)
        {
            RecursivelyJoinRows(allLevelRows, allLevelRows[1].AsEnumerable(), cancellationToken);
        }

        /// <summary>
        /// Builds the filter as an expression tree over the Values indexer. For currentLevelIndex 2
        /// and lookupCode "2|Code" it keeps rows where Values["2"] equals the parent's
        /// Values["2|Code"] and Values["1"] equals the parent's Values["1"].
        /// </summary>
        private static IQueryable<TableResult.Row> GetNextLevelRows(IQueryable<TableResult.Row> nextLevelRowsToQuery, TableResult.Row currentRow, int currentLevelIndex, string lookupCode)
        {
            var rowParam = Expression.Parameter(typeof(TableResult.Row), "row");

            var valuesPropertyExpression = Expression.Property(rowParam, "Values");

            var valuesIndexExpression = Expression.Property(
                valuesPropertyExpression,
                "Item",
                Expression.Constant(currentLevelIndex.ToString())
            );

            // Parent values are captured as constants when the filter is built, so each parent
            // gets its own query.
            var currentRowLevelValue = Expression.Constant(currentRow.Values[lookupCode]);

            var equalExpression = Expression.Equal(valuesIndexExpression, currentRowLevelValue);

            for (var levelIndex = currentLevelIndex - 1; levelIndex >= 1; levelIndex--)
            {
                var levelIndexKey = levelIndex.ToString();

                var lowerValueIndexExpression = Expression.Property(
                    valuesPropertyExpression,
                    "Item",
                    Expression.Constant(levelIndexKey)
                );

                var currentValue = Expression.Constant(currentRow.Values[levelIndexKey]);

                equalExpression = Expression.AndAlso(equalExpression, Expression.Equal(lowerValueIndexExpression, currentValue));
            }

            var exp = Expression.Call(
                typeof(Queryable),
                "Where",
                new Type[] {nextLevelRowsToQuery.ElementType},
                nextLevelRowsToQuery.Expression,
                Expression.Lambda<Func<TableResult.Row, bool>>(equalExpression, rowParam));

            // The result is deferred and runs again each time it is enumerated.
            return nextLevelRowsToQuery.Provider.CreateQuery<TableResult.Row>(exp);
        }

        private void RecursivelyJoinRows(Dictionary<int, List<TableResult.Row>> allLevelRows, IEnumerable<TableResult.Row> currentLevelRows, ICancellationToken cancellationToken, int levelIndex = 1)
        {
            // Recursion stops at level 6 or when the next level has no entry, so level-6 rows
            // never receive children.
            if (levelIndex >= 6) return;
            if (!allLevelRows.ContainsKey(levelIndex + 1)) return;

            var currentLevelIndexKey = $"{levelIndex}|Code";
            foreach (var currentLevelRow in currentLevelRows)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var nextLevelRows = GetNextLevelRows(allLevelRows[levelIndex + 1].AsQueryable(), currentLevelRow, levelIndex, currentLevelIndexKey).AsEnumerable();

                // ToList runs the query, so every Index is set before the rows are added.
                currentLevelRow.Rows.AddRange(
                    nextLevelRows.Select((row, index) =>
                    {
                        row.Index = index;
                        return row;
                    }).ToList()
                );
                // Recurses once per parent with only that parent's children, so each branch is
                // matched against the next level separately.
                RecursivelyJoinRows(allLevelRows, nextLevelRows, cancellationToken, levelIndex + 1);
            }
        }
    }
}
