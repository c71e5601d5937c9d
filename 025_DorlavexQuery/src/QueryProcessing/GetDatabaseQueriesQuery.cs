/*
 * Input for GetDatabaseQueriesHandler: the query to split, and the flag copied into the top
 * query's RetryHints.
 */
using System.Collections.Generic;
using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing
{
    internal class GetDatabaseQueriesQuery : IQuery<IEnumerable<DatabaseQuery>>
    {
        internal QueryXml OriginalQuery { get; set; }
        internal bool RetryQuery { get; set; }
    }
}
