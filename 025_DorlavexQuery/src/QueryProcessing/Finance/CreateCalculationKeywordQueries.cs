/*
 * Turns a mixed list of calculation keywords into database queries. All stat keywords go into one
 * query, balance-sheet entities get one query per distinct statement name and entity type, and
 * accounts get one query per distinct account code. Handle runs the three builders in that order
 * and joins their output, leaving out the stat query when its builder returns null. Only the stat
 * builder touches the database: it opens a connection from the request's retriever and passes it
 * on. The balance and account builders only build objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.CQS;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.Finance.QueryGeneration;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.Finance
{
    internal class CreateCalculationKeywordQueries : IQueryHandler<CreateCalculationKeywordQueriesQuery, IList<DatabaseQuery>>
    {
        public IList<DatabaseQuery> Handle(CreateCalculationKeywordQueriesQuery query)
        {
            var result = new List<DatabaseQuery>();
            
            var statQuery = CreateStatQuery(query);
            if (statQuery != null)
            {
                result.Add(statQuery);
            }

            // The balance and account builders return lazy LINQ sequences. AddRange enumerates
            // each one exactly once here, so generation and Guid creation happen at this point and
            // every ID in the result is fixed.
            result.AddRange(CreateBalQueries(query));
            result.AddRange(CreateAccQueries(query));

            return result;
        }

        private static DatabaseQuery CreateStatQuery(CreateCalculationKeywordQueriesQuery query)
        {
            var statKeywords = query.ExpressionCalculationKeywords.OfType<StatKeyword>().ToList();
            
            // The connection is disposed when this method returns, right after the stat handler's
            // Handle call. The returned query therefore cannot rely on this connection staying
            // open. The connection is opened and the handler runs even when the stat keyword list
            // is empty.
            using var connection = query.DbConnectionRetriever();
            
            connection.Open();
            return new CreateQueryForStatFunction().Handle(new CreateQueryForStatFunctionQuery
            {
                Keywords = statKeywords,
                DatabaseMetadata = query.Request.DatabaseMetadata,
                Restrictions = query.Restrictions,
                OriginalQuery = query.Request.InputQueryXml,
                BudgetMappings = query.BudgetMappings,
                Columns = query.Columns,
                CurrentDateTimeProvider = query.CurrentDateTimeProvider,
                DatabaseID = query.Request.DatabaseID,
                DefinedPeriodRetriever = query.DefinedPeriodRetriever,
                Connection = connection,
                QueryFlags = query.QueryFlags,
                Statement = query.Statement
            });
        }

        private static IEnumerable<DatabaseQuery> CreateBalQueries(CreateCalculationKeywordQueriesQuery query)
        {
            // The anonymous-type key compares both properties by value. Only the first entity of
            // each group is passed to the generator. Example: (S1, A), (S1, A), (S1, B) give two
            // queries, and the second (S1, A) adds nothing.
            return query.ExpressionCalculationKeywords.OfType<BalanceSheetEntity>().GroupBy(b => new
            {
                b.StatementName,
                b.EntityType
            }).Select(g =>
            {
                // A new generator is built for each group from the same request context and flags.
                var expressionQueryGenerator = new BalExpressionQueryGenerator
                (
                    query.Context,
                    query.Request,
                    query.QueryFlags,
                    query.DefinedPeriodRetriever
                );
                var queryXml = expressionQueryGenerator.Generate(g.First());
                var balEntityQuery = new BalEntityQuery
                {
                    ID = Guid.NewGuid(),
                    QueryXml = queryXml,
                    Level = queryXml.View.GetTotalLevelCount(),
                    StatementName = g.Key.StatementName,
                    EntityType = g.Key.EntityType
                };
                // Runs after every field is set, so it sees the generated XML, level and group
                // key.
                MultiCurrency.ProcessBalEntity(query.Request, balEntityQuery);
                return balEntityQuery;
            });
        }

        private static IEnumerable<DatabaseQuery> CreateAccQueries(CreateCalculationKeywordQueriesQuery query)
        {
            // GroupBy uses default string equality, so "A100" and "a100" give two queries, and a
            // null code forms its own group. Account queries get a fixed Level of 1 and no
            // QueryXml here.
            return query.ExpressionCalculationKeywords.OfType<AccountEntity>().GroupBy(a => a.AccountCode).Select(g => new AccEntityQuery
            {
                ID = Guid.NewGuid(),
                Level = 1,
                AccountCode = g.First().AccountCode
            });
        }
    }
}
