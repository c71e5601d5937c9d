/*
 * Input for ApplyConcatenatedPropertiesToQueryResult: the result to transform, metadata for
 * property types, and the query whose view settings drive it.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult
{
    internal class ApplyConcatenatedPropertiesToQueryResultQuery : IQuery<Dorlavex.Query.QueryResult>
    {
        public Dorlavex.Query.QueryResult QueryResult { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public QueryXml InputQuery { get; set; }
    }
}
