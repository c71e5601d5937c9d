/*
 * Wraps each level's result table in a QueryResultViewBuilder stored under the same level number.
 * When the query calls for sorting during processing, each builder also gets the sort column
 * resolved for its own level. No table is filtered or sorted here. That happens only when a
 * builder's Build is called later.
 */
using System.Collections.Generic;
using Shared.CQS;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing
{
    internal class CreateLevelToSortedViewBuilderMap : IQueryHandler<CreateLevelToSortedViewBuilderMapQuery, IDictionary<int, QueryResultViewBuilder>>
    {
        public IDictionary<int, QueryResultViewBuilder> Handle(CreateLevelToSortedViewBuilderMapQuery query)
        {
            var levelToSortedQueryResultTableMap = new Dictionary<int, QueryResultViewBuilder>();
            foreach (var keyValuePair in query.LevelToQueryResultTableMap)
            {
                var queryResultTable = keyValuePair.Value;
                var queryResultViewBuilder = new QueryResultViewBuilder(queryResultTable);
                var level = keyValuePair.Key;
                levelToSortedQueryResultTableMap[level] = queryResultViewBuilder;
                // The check reads only the query XML, so it gives the same answer for every level.
                // Only the resolved sort column can differ between levels.
                if (ShouldSortResultInProcessing.ForQuery(query.QueryXml))
                {
                    var getSortDirQuery = new GetSortColumnAndDirectionQuery(query.QueryXml, query.Columns, level, query.FinancialStatementsLicence);
                    var sortColumn = new GetSortColumnAndDirection().Handle(getSortDirQuery);
                    queryResultViewBuilder.SetSortColumn(sortColumn);
                }
            }

            return levelToSortedQueryResultTableMap;
        }
    }
}
