/*
 * Turns a tabular data item's rows into pipe-delimited parts and hands them to consumers through a
 * blocking queue with a capacity of two. Each part is rendered to a byte array and carries an MD5
 * hash. GenerateParts first appends any new automatic columns, then runs the subclass's validation
 * and its CreateParts, and finally marks the queue complete. ProcessRows is the helper that
 * CreateParts can use for a batch of rows. It writes headers for part 0 only and normalizes each
 * enabled cell by its column type. It sends rejected cells to an optional invalid-values writer
 * and reports rows holding more values than there are columns as counted warnings.
 */
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.Normalizers;

using Shared.Extensions;
using Shared.Hashing;
using Shared.Logging.Logger;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public abstract class AbstractTabularDataItemPartGenerator : IPartGenerator, IDisposable
    {
        private bool _isDisposing;
        private int _warningCount;
        /// <summary>
        /// Created once per generator. ConfigureNormalizers asks it for one normalizer per column
        /// on each call.
        /// </summary>
        private readonly IDataNormalizerFactory _dataNormalizerFactory = new DataNormalizerFactory(false);

        protected AbstractTabularDataItemPartGenerator(TabularDataItem dataItem, ILogger logger, IParametersProvider parametersProvider, IInvalidValuesLogFileStreamWriterProvider invalidValuesLogFileStreamWriterProvider, string invalidLogFilePath)
        {
            DataItem = dataItem;
            // With a capacity of 2, Add blocks while two finished parts are waiting. Part
            // production therefore pauses until a consumer takes one, which limits how many part
            // byte arrays are held at once.
            Queue = new BlockingCollection<PartQueueEntry>(2);
            WarningCount = 0;
            Logger = logger;
            ParametersProvider = parametersProvider;
            InvalidValuesLogFileStreamWriterProvider = invalidValuesLogFileStreamWriterProvider;
            InvalidLogFilePath = invalidLogFilePath;
        }

        public ILogger Logger { get; set; }

        public IParametersProvider ParametersProvider { get; }

        public BlockingCollection<PartQueueEntry> Queue { get; }

        public int WarningCount
        {
            get => _warningCount;
            private set => _warningCount = value;
        }

        protected TabularDataItem DataItem { get; set; }

        private string InvalidLogFilePath { get; }

        private IInvalidValuesLogFileStreamWriterProvider InvalidValuesLogFileStreamWriterProvider { get; }

        public abstract IList<Column> Columns { get; }

        public void Dispose()
        {
            if (!_isDisposing)
            {
                _isDisposing = true;
                Queue?.Dispose();
            }
        }

        /// <summary>
        /// The method does its work synchronously and returns an already completed task. Because
        /// queue additions block, consumers must be draining Queue at the same time, or this call
        /// stalls once two parts are waiting. A null source is replaced so that CreateParts always
        /// receives one.
        /// </summary>
        public Task GenerateParts(CancellationTokenSource cancellationTokenSource)
        {
            if (cancellationTokenSource == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
            }

            AddNewAdditionalColumns();

            ValidateDataItem();

            CreateParts(cancellationTokenSource);

            // Lets a consumer that is iterating the queue finish after the last part instead of
            // waiting for more.
            Queue.CompleteAdding();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Fills in blank attributes. A missing type becomes "U", and a missing name becomes a
        /// 1-based positional name, so the column at index 2 is named "Column 3".
        /// </summary>
        protected void AssignMissingAttributesToColumns()
        {
            for (int index = 0; index < DataItem.Columns.Count; index++)
            {
                if (string.IsNullOrWhiteSpace(DataItem.Columns[index].Type))
                {
                    DataItem.Columns[index].Type = "U";
                }
                if (string.IsNullOrWhiteSpace(DataItem.Columns[index].Name))
                {
                    DataItem.Columns[index].Name = $"Column {index + 1}";
                }
            }
        }

        /// <summary>
        /// The list keeps column order, so normalizers[i] belongs to DataItem.Columns[i] in
        /// ProcessDataRows. It is rebuilt on every call, which means once per part.
        /// </summary>
        protected List<IDataNormalizer> ConfigureNormalizers()
        {
            List<IDataNormalizer> normalizers = new List<IDataNormalizer>();

            foreach (Column column in DataItem.Columns)
            {
                normalizers.Add(_dataNormalizerFactory.GetNormalizerForDataType(column.Type));
            }

            return normalizers;
        }

        protected abstract void CreateParts(CancellationTokenSource cancellationTokenSource);

        protected StreamWriter CreateLogFileWriter()
        {
            return InvalidValuesLogFileStreamWriterProvider.NewStreamWriter(InvalidLogFilePath);
        }

        /// <summary>
        /// ProcessDataRows increments the count before each call made inside its loop. Runs 1 to 10
        /// are logged with their range, for example first 5 and last 7 gives "Rows 5-7". Run 11
        /// logs a single summary line instead, and later runs log nothing. The count is kept per
        /// ProcessDataRows call, so the limit applies per part.
        /// </summary>
        protected void LogValuesExceedColumnCount(int firstRow, int lastRow, int numberOfPreviousLogs)
        {
            string itemName = DataItem.GetOutputName(ParametersProvider);
            if (numberOfPreviousLogs < 11)
            {
                if (firstRow == lastRow)
                {
                    LogWarning($"Row {firstRow} of '{itemName}' contains values exceeding the number of defined columns. Additional values have been ignored.");
                }
                else
                {
                    LogWarning($"Rows {firstRow}-{lastRow} of '{itemName}' contain values exceeding the number of defined columns. Additional values have been ignored.");
                }
            }
            if (numberOfPreviousLogs == 11)
            {
                LogWarning($"Additional rows of '{itemName}' contain values exceeding the number of defined columns, but will not be logged.");
            }
        }

        /// <summary>
        /// The interlocked increment keeps WarningCount accurate when several threads log at once.
        /// When Logger is null, only the count changes.
        /// </summary>
        protected void LogWarning(string warning)
        {
            Interlocked.Increment(ref _warningCount);
            Logger?.Warn(warning);
        }

        /// <summary>
        /// Empties the rows list as it goes and builds the whole part in memory before queuing it.
        /// Add waits while the queue is full. If the token is cancelled during that wait, Add
        /// throws OperationCanceledException. firstRowNumber is passed by ref so that dropping a
        /// header row shifts data numbering: a part starting at row 1 with a header numbers its
        /// first data row 2.
        /// </summary>
        protected void ProcessRows(LinkedList<string[]> rows, int partNumber, int firstRowNumber, StreamWriter invalidValuesLog, CancellationToken cancellationToken)
        {
            byte[] outputArray;
            PartQueueEntry newQueueEntry;

            using (MemoryStream outputStream = new MemoryStream())
            {
                using (PipeDelimitedFileWriter outputFileWriter = new PipeDelimitedFileWriter(outputStream))
                {
                    ProcessHeaderRow(partNumber, outputFileWriter, rows, ref firstRowNumber);

                    ProcessDataRows(rows, outputFileWriter, invalidValuesLog, firstRowNumber);
                }

                // The bytes are taken after the writer's using block ends, so the writer has been
                // disposed first. MemoryStream.ToArray still works after the stream is closed.
                outputArray = outputStream.ToArray();

                // The hash is computed over exactly the bytes stored in the part. The file name
                // follows the pattern "<output name>.<part>.psv", for example "Sales.3.psv".
                newQueueEntry = new PartQueueEntry
                {
                    ItemPart = new ItemPart
                    {
                        Index = partNumber,
                        Md5 = MD5Utilities.CalcMd5FromByteArray(outputArray),
                        Bytes = outputArray,
                        PartFileName = PartFileName(partNumber)
                    }
                };
            }

            Queue?.Add(newQueueEntry, cancellationToken);
        }

        protected abstract void ValidateDataItem();

        protected abstract void WriteColumnHeaders(PipeDelimitedFileWriter outputFileWriter);

        protected abstract string ProcessingErrorMessage();

        /// <summary>
        /// Extends the item's columns only when it has edit columns and the automatic list is
        /// longer than the current list. Its first N names must also match the current names under
        /// SetEquals. For example, current [A, B] and automatic [A, B, C, D] appends C and D, while
        /// automatic [A, X, C] appends nothing.
        /// </summary>
        private void AddNewAdditionalColumns()
        {
            if (!DataItem.HasEditColumns)
            {
                return;
            }
            List<Column> currentAutomaticColumns = DataItem.GetAutomaticColumns(Logger, ParametersProvider);
            List<string> currentColumnNames = DataItem.Columns.Select(c => c.Name).ToList();
            int currentColumnCount = currentColumnNames.Count();
            if (currentAutomaticColumns.Count() <= currentColumnCount)
            {
                return;
            }
            if (!currentAutomaticColumns.Select(c => c.Name).Take(currentColumnCount).SetEquals(currentColumnNames))
            {
                return;
            }
            DataItem.Columns.AddRange(currentAutomaticColumns.Skip(currentColumnCount));
        }

        private string PartFileName(int partNumber)
        {
            return $"{DataItem.GetOutputName(ParametersProvider)}.{partNumber}.psv";
        }

        /// <summary>
        /// Only part 0 gets column headers. When the item has a header row, that source row is
        /// removed here so it is not written as data, and the row counter moves past it. Any
        /// failure is rethrown with the item's output name.
        /// </summary>
        private void ProcessHeaderRow(int splitPartNumber, PipeDelimitedFileWriter outputFileWriter, LinkedList<string[]> rows, ref int totalRowCount)
        {
            try
            {
                if (splitPartNumber == 0)
                {
                    WriteColumnHeaders(outputFileWriter);

                    if (DataItem.HasHeaderRow)
                    {
                        rows.RemoveFirst();
                        totalRowCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error processing header row for item '{DataItem.GetOutputName(ParametersProvider)}'.", ex);
            }
        }

        /// <summary>
        /// Consecutive rows longer than the column count form one overflow run. The run closes at
        /// the first row that fits and is logged as firstOverflowingRow through rowNumber - 1. For
        /// example, if rows 10 to 12 overflow and row 13 fits, one warning covers rows 10-12.
        /// </summary>
        private void ProcessDataRows(LinkedList<string[]> rows, PipeDelimitedFileWriter outputFileWriter, StreamWriter invalidValuesLog, int startingRowNumber)
        {
            int rowNumber = startingRowNumber;

            // Configure our normalizers
            List<IDataNormalizer> normalizers = ConfigureNormalizers();

            int columnCount = DataItem.Columns.Count;

            int? firstOverflowingRow = null;
            int numberOfLoggedOverflows = 0;

            try
            {
                while (rows.Count > 0)
                {
                    // Take trims extra values. A shorter row simply produces fewer cells, so its
                    // trailing columns get no output.
                    string[] allValues = rows.First().Take(columnCount).ToArray();
                    if (rows.First().Length > allValues.Length)
                    {
                        if (firstOverflowingRow == null)
                        {
                            firstOverflowingRow = rowNumber;
                        }
                    }
                    else if (firstOverflowingRow != null)
                    {
                        numberOfLoggedOverflows++;
                        LogValuesExceedColumnCount(firstOverflowingRow.Value, rowNumber - 1, numberOfLoggedOverflows);
                        firstOverflowingRow = null;
                    }

                    // Pairs each value with its position, so the position indexes both the column
                    // and its normalizer. Disabled columns are skipped. When the item has a header
                    // row, blank-named columns are skipped too.
                    foreach (var columnWithValue in allValues.Select((x, i) => new { Value = x, Index = i }))
                    {
                        Column currentColumn = DataItem.Columns[columnWithValue.Index];
                        if (!currentColumn.IsEnabled)
                        {
                            continue;
                        }
                        else if (DataItem.HasHeaderRow && string.IsNullOrWhiteSpace(currentColumn.Name))
                        {
                            continue;
                        }
                        else
                        {
                            string dataType = currentColumn.Type;
                            string currentValue = columnWithValue.Value;
                            // LogInvalidCell builds a callback bound to this row, column and type,
                            // and passes it to the normalizer. The callback is null when no
                            // invalid-values writer was given.
                            string normalization = normalizers[columnWithValue.Index].Normalize(currentValue, dataType, LogInvalidCell(invalidValuesLog, rowNumber, currentColumn, dataType));
                            outputFileWriter.Write(normalization, true);
                        }
                    }

                    // Rows are checked before RemoveFirst, so line breaks go only between rows and
                    // the part has no trailing newline.
                    if (rows.Count > 1)
                    {
                        outputFileWriter.WriteLine("");
                    }

                    rowNumber++;
                    rows.RemoveFirst();
                }
                if (firstOverflowingRow != null)
                {
                    // Reports a run that reaches the end of the part. The count is passed without
                    // incrementing it, so after no earlier runs the call passes 0 and the run is
                    // logged in full.
                    LogValuesExceedColumnCount(firstOverflowingRow.Value, rowNumber - 1, numberOfLoggedOverflows);
                }
            }
            catch (Exception ex)
            {
                // Any failure while writing rows is rethrown with the subclass's message, and the
                // original exception is kept as the inner exception.
                throw new Exception(ProcessingErrorMessage(), ex);
            }
        }

        /// <summary>
        /// Each call writes one line through TextWriter.Synchronized. The column is formatted
        /// through its string conversion.
        /// </summary>
        private static Action LogInvalidCell(StreamWriter invalidValuesLog, int rowNumber, Column column, string dataType)
        {
            if (invalidValuesLog != null)
            {
                return () => TextWriter.Synchronized(invalidValuesLog).WriteLine("Row Number: {0} | Column: {1} | Defined Data Type: {2}", rowNumber, column, dataType);
            }
            return null;
        }
    }
}
