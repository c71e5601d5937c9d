/*
 * Pairs the query definition, whose financial statement columns say which are hidden, with the
 * table result that RemoveHiddenCustomColumns edits in place.
 */
using Dorlavex.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    internal class RemoveHiddenCustomColumnsCommand
    {
        public QueryXml Query { get; set; }
        public TableResult Result { get; set; }
    }
}
