/*
 * Input for BudgetPeriodColumnNameReplacer: the column name containing the ~~bPeriod~~ token, plus
 * the metadata and query needed to render the period texts.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    internal class BudgetPeriodColumnNameReplacerQuery : IQuery<string>
    {
        internal string ColumnName { get; set; }
        internal DatabaseMetadata DatabaseMetadata { get; set; }
        internal QueryXml QueryXml { get; set; }
    }
}
