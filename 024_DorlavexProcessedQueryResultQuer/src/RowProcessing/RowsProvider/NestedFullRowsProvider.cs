/*
 * Builds the full row tree from a flattened depth-first sequence of data rows the first time
 * ProcessedRows is read, and caches the result. Each data row becomes a Row through RowsProcessor.
 * Level-one rows go into the top list, deeper rows are attached to the latest row stored for the
 * level above, and rows that have children become the stored parent for their level. Cashflow Net
 * Profit rows are also recorded as derived rows against their own sibling list.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowsProvider
{
    using System.Collections.Generic;
    using System.Data;
    using static Dorlavex.Models.TableResult;
    using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation;
    using Shared.Extensions;

    class NestedFullRowsProvider : IProcessedRowsProvider
    {
        protected ProcessedRows _processedRows;

        public NestedFullRowsProvider(bool isCashFlowQuery, IEnumerable<(DataRow DataRow, int CurrentLevel, bool HasChildRows)> flattenedNestedRows, RowsProcessor rowsProcessor)
        {
            IsCashFlowQuery = isCashFlowQuery;
            FlattenedNestedRows = flattenedNestedRows;
            RowsProcessor = rowsProcessor;
        }

        public ProcessedRows ProcessedRows
        {
            get
            {
                if (_processedRows == null)
                {
                    Process();
                }

                return _processedRows;
            }
        }

        IEnumerable<(DataRow DataRow, int CurrentLevel, bool HasChildRows)> FlattenedNestedRows { get; }

        bool IsCashFlowQuery { get; }

        RowsProcessor RowsProcessor { get; }

        void Process()
        {
            var derivedRows = new List<DerivedRow>();
            var topLevelRows = new List<Row>();
            // The result object is assigned before the loop, so the lists it holds are filled in
            // place.
            _processedRows = new ProcessedRows(topLevelRows, derivedRows);

            var rowCountPerLevel = new Dictionary<int, int>();
            var rowStackByLevel = new Dictionary<int, Row>();

            foreach (var (dataRow, level, parent) in FlattenedNestedRows)
            {
                // Counters are 1-based and are never reset per parent; for example, two level-1
                // parents with two children each give those children the indexes 1, 2, 3 and 4.
                rowCountPerLevel.TryGetValue(level, out var index);
                rowCountPerLevel[level] = ++index;

                var row = RowsProcessor.Process(dataRow, index, level);

                if (level == RowsProcessor.HierarchicalLevelOne)
                {
                    topLevelRows.Add(row);
                }

                // This relies on depth-first order: the row stored for the level above is the one
                // most recently yielded there. When no row is stored for that level, the row gets
                // no parent.
                if (rowStackByLevel.TryGetValue(level - 1, out var parentRow))
                {
                    parentRow.Rows.Add(row);
                }

                // The third tuple item, HasChildRows, is named parent here, and only such rows are
                // stored as parents.
                if (parent)
                {
                    rowStackByLevel[level] = row;
                }

                // The sibling list is the parent's Rows, or the top-level list when there is no
                // parent, so Net Profit is later moved to the front of its own group.
                derivedRows.AddIfNotNull(DerivedRow.CreateFrom(IsCashFlowQuery, row, parentRow?.Rows ?? topLevelRows));
            }
        }
    }
}
