/*
 * Carries the detail and total tables, the query and the builder result; the handler edits both
 * tables and the result's formatting in place.
 */
using System.Data;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    internal class ProcessCountMeasureResultForDisplayCommand
    {
        public DataTable CountMeasuresResult { get; set; }
        public DataTable CountMeasuresTotalResult { get; set; }
        public QueryXml Query { get; set; }
        public IQueryBuilderResult Result { get; set; }
    }
}
