/*
 * Extends ProcessedRowsProvider so that each row built from a slice at one level is also checked
 * by DerivedRow.CreateFrom. The sibling list given is the slice's own row list, so a cashflow Net
 * Profit row is later moved to the front of that slice only.
 */
using System.Collections.Generic;
using System.Data;
using static Dorlavex.Models.TableResult;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation;
using Shared.Extensions;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowsProvider
{
    class NestedSliceRowsProvider : ProcessedRowsProvider
    {
        public NestedSliceRowsProvider(IEnumerable<DataRow> dataRowsToProcess, RowsProcessor rowsProcessor, bool isQueryCashFlow, int? currentLevel, int alreadySkipped = 0) : base(dataRowsToProcess, rowsProcessor, currentLevel, alreadySkipped)
        {
            IsQueryCashFlow = isQueryCashFlow;
        }

        bool IsQueryCashFlow { get; }

        /// <summary>
        /// Runs after the row has been added to _processedRows.Value, so the row is found there
        /// when it is later moved.
        /// </summary>
        protected override void TryProcessDerivedRow(Row row)
        {
            _processedRows.DerivedRowsSubset.AddIfNotNull(
                        DerivedRow.CreateFrom(IsQueryCashFlow, row, _processedRows.Value));
        }
    }
}
