/*
 * Runs a query through QueryRunner and, instead of returning rows, builds a tree of titled debug
 * nodes. The tree holds a "Queries" section with each generated database query as JSON and SQL, an
 * optional "Other SQL" section, and text nodes for the result text, the user's current date, the
 * elapsed time and the formatting. The runner is disposed once all of its values have been read
 * into the tree.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.Extensions;

namespace Dorlavex.Query.CQS.RetrieveDebugResultQuery
{
    class RetrieveDebugResultQueryHandler : QueryEngineQueryHandler, IQueryHandler<IQueryRequest, QueryDebugResult>
    {
        public RetrieveDebugResultQueryHandler(IQueryContext queryContext, IQueryFlags queryFlags)
            : base(queryContext, queryFlags)
        {
        }

        public QueryDebugResult Handle(IQueryRequest query)
        {
            var queryDebugResult = new QueryDebugResult(null);

            // The stopwatch starts before the runner is created and is read only after the earlier
            // nodes are built. The reported time therefore covers construction, processing and
            // node building, not just SQL execution.
            var queryTimer = Stopwatch.StartNew();
            using (var queryRunner = new QueryRunner(QueryContext, QueryFlags))
            {
                queryRunner.Process(query);

                List<DatabaseQuery> queries = queryRunner.Queries;

                // The Queries section is always added, even when the runner produced no queries,
                // in which case it is an empty section.
                AddQueriesSection(queryDebugResult, queries);
                AddOtherSqlSection(queryRunner, queryDebugResult);
                AddTextNodeIfContentNotEmpty(queryDebugResult.Nodes, "Result Text", queryRunner.ResultText);
                // This uses a fresh user clock on the system time and ignores any
                // CurrentDateTimeProvider set on the request.
                AddTextNodeIfContentNotEmpty(queryDebugResult.Nodes, "User Date", new UserDateTimeProvider(query.User, StandardDateTimeProvider.INSTANCE).DateTimeNow.ToIso8601DateTimeString());
                // The elapsed milliseconds are grouped using the current culture. For example,
                // 1234 ms becomes "1,234 ms" under an English culture.
                AddTextNodeIfContentNotEmpty(queryDebugResult.Nodes, "Time", queryTimer.ElapsedMilliseconds.ToString("0,0 ms"));
                AddTextNodeIfContentNotEmpty(queryDebugResult.Nodes, "Formatting", queryRunner.Formatting.Join("|"));
            }

            return queryDebugResult;
        }

        private static void AddQueriesSection(QueryDebugResult queryDebugResult, List<DatabaseQuery> queries)
        {
            // Each query becomes its own section, numbered from 1 in list order, so two queries
            // give "Query 1" and "Query 2". The Cast is needed because the parent section takes a
            // list of Node rather than a list of Section.
            queryDebugResult.Nodes.Add(new QueryDebugResult.Section("Queries", queries.Select((q, i) => new QueryDebugResult.Section($"Query {i + 1}", CreateQueryNodes(q))).Cast<QueryDebugResult.Node>().ToList()));
        }

        /// <summary>
        /// Both nodes are added unconditionally, unlike the text nodes elsewhere that skip blank
        /// content, so a query with no JSON still shows a "JSON" node.
        /// </summary>
        private static IList<QueryDebugResult.Node> CreateQueryNodes(DatabaseQuery q)
        {
            return new List<QueryDebugResult.Node>
            {
                new QueryDebugResult.Text("JSON", SerializeQuery(q)),
                new QueryDebugResult.Text("SQL", q.SQL)
            };
        }

        /// <summary>
        /// Picks the serialisation by runtime type, and the first matching case wins. Statement,
        /// budget-mapping and statistical queries are serialised as an anonymous object with
        /// indented JSON that pairs their identifying names with their QueryXml. Non-query-engine
        /// queries have no JSON and give null. Every other query falls through to
        /// QueryXml.ToJsonString.
        /// </summary>
        private static string? SerializeQuery(DatabaseQuery q)
        {
            switch (q)
            {
                case BalEntityQuery balEntityQuery:
                    return JsonConvert.SerializeObject(new
                    {
                        balEntityQuery.StatementName,
                        balEntityQuery.EntityType,
                        balEntityQuery.QueryXml
                    }, Newtonsoft.Json.Formatting.Indented);
                case QueryEngineBudgetMappingQuery queryEngineBudgetMappingQuery:
                    return JsonConvert.SerializeObject(new
                    {
                        queryEngineBudgetMappingQuery.StreamName,
                        queryEngineBudgetMappingQuery.BudgetMappingName,
                        queryEngineBudgetMappingQuery.QueryXml
                    }, Newtonsoft.Json.Formatting.Indented);
                case StatisticalStreamQuery statisticalStreamQuery:
                    return JsonConvert.SerializeObject(new
                    {
                        statisticalStreamQuery.QueryXml,
                    }, Newtonsoft.Json.Formatting.Indented);
                case NonQueryEngineQuery _:
                    return null;
                default:
                    return q.QueryXml.ToJsonString(true);
            }
        }

        /// <summary>
        /// The SQL texts are collected in a fixed order: Total, then Pareto, then Clean SQL. The
        /// section is attached only if at least one of them is non-blank, so no empty "Other SQL"
        /// heading ever appears.
        /// </summary>
        private static void AddOtherSqlSection(QueryRunner queryRunner, QueryDebugResult queryDebugResult)
        {
            var otherSqlNodes = new List<QueryDebugResult.Node>();

            AddTextNodeIfContentNotEmpty(otherSqlNodes, "Total", queryRunner.TotalSQL);
            AddTextNodeIfContentNotEmpty(otherSqlNodes, "Pareto", queryRunner.ParetoSQL);
            AddTextNodeIfContentNotEmpty(otherSqlNodes, "Clean SQL", queryRunner.CleanSQL);

            if (otherSqlNodes.Any())
            {
                queryDebugResult.Nodes.Add(new QueryDebugResult.Section("Other SQL", otherSqlNodes));
            }
        }

        /// <summary>
        /// Content that is null, empty or only whitespace is dropped silently.
        /// </summary>
        private static void AddTextNodeIfContentNotEmpty(IList<QueryDebugResult.Node> nodes, string title, string content)
        {
            if (!string.IsNullOrWhiteSpace(content))
            {
                nodes.Add(new QueryDebugResult.Text(title, content));
            }
        }
    }
}
