/*
 * Shared input for PrepareTableResult and SetColumnSortingInformation; both read Query and update
 * Result in place.
 */
using Dorlavex.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult
{
    public class PrepareTableResultCommand
    {
        public bool FinancialStatementsLicence { get; set; }
        public bool IsExport { get; set; }
        public QueryXml Query { get; set; }
        public TableResult Result { get; set; }
    }
}
