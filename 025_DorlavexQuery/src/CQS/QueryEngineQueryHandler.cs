/*
 * Base class for handlers that drive the query engine. It holds the query context and flags that
 * each subclass passes to its QueryRunner.
 */
using System.Runtime.CompilerServices;
using Dorlavex.Query.CQS.RetrieveDebugResultQuery;
using Dorlavex.Query.CQS.RetrieveQueryResultQuery;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

namespace Dorlavex.Query.CQS
{
    abstract class QueryEngineQueryHandler
    {
        protected QueryEngineQueryHandler(IQueryContext queryContext, IQueryFlags queryFlags)
        {
            QueryContext = queryContext;
            QueryFlags = queryFlags;
        }

        protected IQueryContext QueryContext { get; }
        protected IQueryFlags QueryFlags { get; }
    }
}
