/*
 * Inputs for setting the budget period group on measure columns: metadata for resolving period
 * types, the query holding the periods, and the table result whose columns are updated.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    internal class SetBudgetPeriodGroupForMeasureColumnsCommand
    {
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public QueryXml Query { get; set; }
        public TableResult Result { get; set; }
    }
}
