/*
 * Holds the inputs for reordering rows at one grouping level: JSON sort orders keyed by level
 * index, the rows, and the current level.
 */
using System.Collections.Generic;
using System.Data;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomSortOrdering
{
    internal class ApplyCustomSortOrderToRowsQuery : IQuery<IEnumerable<DataRow>>
    {
        public IDictionary<int, string> CustomSortOrderDictionary { get; internal set; }
        internal IEnumerable<DataRow> DataRows { get; set; }
        internal int CurrentLevelIndex { get; set; }
    }
}
