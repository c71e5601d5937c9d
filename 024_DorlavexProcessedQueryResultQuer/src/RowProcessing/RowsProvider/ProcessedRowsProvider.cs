/*
 * Turns a flat sequence of data rows at one level into Rows through RowsProcessor the first time
 * ProcessedRows is read, and caches them in _processedRows. Row indexes continue from the number
 * of rows already skipped, so a page carries on the numbering of the pages before it.
 * TryProcessDerivedRow is an empty hook that subclasses override to collect derived rows.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowsProvider
{
    using System.Collections.Generic;
    using System.Data;
    using Models.ProcessedQueryResult;
    using static Models.TableResult;
    using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation;

    class ProcessedRowsProvider : IProcessedRowsProvider
    {
        const int DEFAULT_LEVEL = 1;
        protected ProcessedRows _processedRows;

        public ProcessedRowsProvider(IEnumerable<DataRow> dataRowsToProcess, RowsProcessor rowsProcessor, int? currentLevel = null, int alreadySkipped = 0)
        {
            DataRowsToProcess = dataRowsToProcess;
            RowsProcessor = rowsProcessor;
            // A null level means level 1.
            CurrentLevel = currentLevel == null ? DEFAULT_LEVEL : currentLevel.Value;
            // A negative skip count is clamped to 0; with the default, the first row gets index 0,
            // unlike the 1-based counters in NestedFullRowsProvider.
            StartRowIndex = alreadySkipped < 0 ? 0 : alreadySkipped;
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

        int CurrentLevel { get; }

        IEnumerable<DataRow> DataRowsToProcess { get; }

        RowsProcessor RowsProcessor { get; }

        int StartRowIndex { get; }

        protected virtual void TryProcessDerivedRow(Row row)
        { }

        void Process()
        {
            var derivedRows = new List<DerivedRow>();
            var rows = new List<Row>();

            _processedRows = new ProcessedRows(rows, derivedRows);

            // For example, alreadySkipped 20 makes the rows of this page 20, 21, 22 and so on.
            var rowIndex = StartRowIndex;
            foreach (var dataRow in DataRowsToProcess)
            {
                var row = RowsProcessor.Process(dataRow, rowIndex, CurrentLevel);

                rows.Add(row);

                // Called after the row is added, so a hook that uses the row list already finds
                // the row in it.
                TryProcessDerivedRow(row);

                rowIndex++;
            }
        }
    }
}
