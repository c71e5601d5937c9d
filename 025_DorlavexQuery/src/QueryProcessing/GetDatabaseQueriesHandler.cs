/*
 * Splits one query into database queries. The top-level query always comes first. When the query
 * is nesting and has levels, one query per level follows, deepest level first. Each query works on
 * its own JSON round-trip copy of OriginalQuery with a new Guid, so later edits never touch the
 * original or each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;
using Shared.CQS;
using Newtonsoft.Json;

namespace Dorlavex.Query.QueryProcessing
{
    internal class GetDatabaseQueriesHandler : IQueryHandler<GetDatabaseQueriesQuery, IEnumerable<DatabaseQuery>>
    {
        public IEnumerable<DatabaseQuery> Handle(GetDatabaseQueriesQuery query)
        {
            var databaseQueries = new List<DatabaseQuery>
            {
                CreateTopLevelQuery(query)
            };
            databaseQueries.AddRange(CreateLevelQueries(query));
            return databaseQueries;
        }

        private static DatabaseQuery CreateTopLevelQuery(GetDatabaseQueriesQuery query)
        {
            // Serialising and then deserialising clones the query, so setting RetryHints only
            // changes this copy.
            var queryXml =
                JsonConvert.DeserializeObject<QueryXml>(
                    JsonConvert.SerializeObject(query.OriginalQuery));
            queryXml.Options.RetryHints = query.RetryQuery;

            return new DatabaseQuery
            {
                ID = Guid.NewGuid(),
                QueryXml = queryXml,
                Level = RequiresLevelQueries(query) ? query.OriginalQuery.View.Levels.Count + 1 : (int?) null
            };
        }

        private static IEnumerable<DatabaseQuery> CreateLevelQueries(GetDatabaseQueriesQuery query)
        {
            if (!RequiresLevelQueries(query))
            {
                return Enumerable.Empty<DatabaseQuery>();
            }

            // Each copy groups by that level's dimension, sorts ascending on the column at the
            // level's index, and gets Level index + 1. Reverse makes levels A, B, C come out as
            // Level 3, 2, 1. The sequence is deferred, so it is evaluated, and Guids are created,
            // when Handle's AddRange enumerates it.
            return query.OriginalQuery.View.Levels.Select((level, index) =>
            {
                var queryXml =
                    JsonConvert.DeserializeObject<QueryXml>(
                        JsonConvert.SerializeObject(query.OriginalQuery));
                queryXml.View.Dimension = level.Name;
                queryXml.View.SortColumn = index;
                queryXml.View.SortDescending = false;

                return new DatabaseQuery
                {
                    ID = Guid.NewGuid(),
                    QueryXml = queryXml,
                    Level = index + 1
                };
            }).Reverse();
        }

        private static bool RequiresLevelQueries(GetDatabaseQueriesQuery query)
        {
            // Both nesting and at least one level are needed. An empty level list produces only
            // the top query.
            return query.OriginalQuery.IsNesting() && query.OriginalQuery.View.Levels.Count > 0;
        }


    }
}
