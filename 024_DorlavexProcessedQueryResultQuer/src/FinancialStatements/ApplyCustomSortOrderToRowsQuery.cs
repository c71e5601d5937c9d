/*
 * Carries the inputs for custom-sorting one level's rows: a map from level to a JSON sort order,
 * the rows themselves and the 1-based level number.
 */
using Shared.CQS;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    internal class ApplyCustomSortOrderToRowsQuery : IQuery<IEnumerable<DataRow>>
    {
        public IDictionary<int, string> CustomSortOrderDictionary { get; internal set; }
        internal IEnumerable<DataRow> DataRows { get; set; }
        internal int Level { get; set; }
    }
}
