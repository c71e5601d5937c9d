/*
 * Produces an ORDER BY fragment such as "[Revenue] DESC" for one level of a query result, or an
 * empty string when the query is not sortable at that level. Handle first checks sortability from
 * the finance flag, the licence and the level. It then picks the level's dimension, the sort
 * column and its ID with any level marker stripped. For some property columns it substitutes the
 * first property of the level's property list when the stored sort property is missing from that
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using static Dorlavex.Models.TableResult;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult
{
    internal class GetSortColumnAndDirection : IQueryHandler<GetSortColumnAndDirectionQuery, string>
    {
        public string Handle(GetSortColumnAndDirectionQuery query)
        {
            if (IsQuerySortable(query))
            {
                return EvaluateNestedSortColumnAndDirection(query.Query, query.Columns, query.CurrentLevel);
            }
            return string.Empty;
        }

        private static string EvaluateNestedSortColumnAndDirection(QueryXml queryXml, List<Column> columns, int? level = null)
        {
            string dimension;
            // Levels are 1-based, so level N reads Levels[N-1]; a level past the last configured
            // one falls back to the base dimension.
            if (level == null || level <= queryXml.View.Levels.Count)
            {
                dimension = queryXml.View.Levels[level.Value - 1].Name;
            }
            else
            {
                dimension = GetBaseDimension(queryXml);
            }

            // A stored sort index at or beyond the column count falls back to the first column
            // that is not hidden.
            var sortColumnIndex = queryXml.View.SortColumn < columns.Count
                ? queryXml.View.SortColumn
                : columns.FindIndex(c => !c.IsHidden);

            var sortColumnDefinition = columns[sortColumnIndex];
            var sortColumn = GetColumnNameForLevel(queryXml, sortColumnDefinition, dimension);
            var sortDirection = queryXml.View.SortDescending ? "DESC" : "ASC";
            return $"[{sortColumn}] {sortDirection}";
        }

        private static string GetBaseDimension(QueryXml queryXml)
        {
            return queryXml.IsFinance() ? queryXml.View.Levels.DetailDimension : queryXml.View.Dimension;
        }

        private static string GetColumnNameForLevel(QueryXml query, Column sortColumnDefinition, string levelDimension)
        {
            var columnName = ColumnIdLevelStripper.StripAnyLevelMarker(sortColumnDefinition.ID);

            if (sortColumnDefinition.IsProperty && ShouldHandlePropertyNotExisting(query, sortColumnDefinition))
            {
                //if in the future the user doesn't have access to some properties that were previously used for sorting, the query will fail when attempting an order by clause on a non existent/accessible column
                var queryLevelProperties = query.View.PropertyLists.Where(x => x.Dimension == levelDimension);
                // Only the first property list for the dimension is checked. If it lacks the sort
                // property's name, its first property is used instead: sorting on Region under a
                // list [Code, Name] yields [Code].
                if (queryLevelProperties != null && queryLevelProperties.Any() &&
                    queryLevelProperties.FirstOrDefault().Properties.Any(x => x.Name == sortColumnDefinition.Name) == false)
                {
                    columnName = queryLevelProperties.FirstOrDefault().Properties.FirstOrDefault().Name;
                }
            }
            return columnName;
        }

        private static bool ShouldHandlePropertyNotExisting(QueryXml query, Column sortColumnDefinition)
        {
            // Substitution applies to grouped properties, finance queries and leveled queries; a
            // plain query keeps the stored column ID.
            return sortColumnDefinition.Group != null || query.IsFinance() || query.HasLevels();
        }

        private bool IsQuerySortable(GetSortColumnAndDirectionQuery query)
        {
            if (query.Query.IsFinance())
            {
                if (!query.FinancialStatementsLicence) { return false; }
                // With the licence, trial balance queries are sortable at every level and other
                // finance queries at every level except 1; non-finance queries always are.
                if (query.Query.IsTrialBalance()) { return true; }
                
                // ReSharper disable once ConvertIfStatementToReturnStatement
                return !(query.CurrentLevel == 1);
            }
            return true;
        }
    }
}
