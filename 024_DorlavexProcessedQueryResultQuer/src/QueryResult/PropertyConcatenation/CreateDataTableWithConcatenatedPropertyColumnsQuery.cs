/*
 * Input for CreateDataTableWithConcatenatedPropertyColumns: the table to rebuild, the query naming
 * the dimension and its properties, and metadata for property types.
 */
using System.Data;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult.PropertyConcatenation
{
    public class CreateDataTableWithConcatenatedPropertyColumnsQuery : IQuery<DataTable>
    {
        public DataTable OriginalResult { get; set; }
        public QueryXml Query { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
    }
}
