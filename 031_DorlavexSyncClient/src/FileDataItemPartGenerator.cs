/*
 * Reads a delimited text file with CsvHelper and hands its rows to the base class in fixed-size
 * batches, each batch becoming one numbered part. Before reading, it fills in automatic columns
 * when none were edited and completes column attributes. Rows that fail processing go to an
 * invalid-values log, whose final length decides whether a warning is raised. Columns exposes the
 * enabled columns, with every column whose type starts with "D" replaced by a copy typed "D2CSZ".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CsvHelper;
using CsvHelper.Configuration;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Hashing;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public class FileDataItemPartGenerator : AbstractTabularDataItemPartGenerator, IMd5Hashable
    {
        private IList<Column> _parsedColumns;

        public FileDataItemPartGenerator(
            FileDataItem dataItem,
            ILogger logger,
            IParametersProvider parametersProvider,
            string invalidLogFilePath,
            IInvalidValuesLogFileStreamWriterProvider invalidValuesLogFileStreamWriterProvider,
            IEventBus eventBus)
            : base(dataItem, logger, parametersProvider, invalidValuesLogFileStreamWriterProvider, invalidLogFilePath)
        {
            EventBus = eventBus;
        }

        public override IList<Column> Columns
        {
            get
            {
                // The list is built once and cached. Column changes made after the first read,
                // such as those in CreateParts, are not picked up here.
                if (_parsedColumns == null)
                {
                    _parsedColumns = new List<Column>();
                    foreach (var column in DataItem.Columns)
                    {
                        if (column.IsEnabled)
                        {
                            var parsedColumn = column;
                            // The original column is left untouched: a copy is made, so only this
                            // generator's view gets the "D2CSZ" type.
                            if (column.Type.StartsWith("D", StringComparison.InvariantCultureIgnoreCase))
                            {
                                parsedColumn = new Column();
                                parsedColumn.CopyProperties(column);
                                parsedColumn.Type = "D2CSZ";
                            }
                            _parsedColumns.Add(parsedColumn);
                        }
                    }
                }
                return _parsedColumns;
            }
        }

        protected FileDataItem DataItem
        {
            get { return base.DataItem as FileDataItem; }
        }
        private IEventBus EventBus { get; }

        public string GetItemsMD5Hash()
        {
            // The hash is taken from the path resolved with the current parameters, so different
            // parameter values can give different hashes for the same item.
            return MD5Utilities.GetMd5(DataItem.GetPathUsingParameters(ParametersProvider));
        }

        protected override void CreateParts(CancellationTokenSource cancellationTokenSource)
        {
            var actionDescription = DataItem.Name == null ?  "Creating parts for item." : "Creating parts for item '" + DataItem.GetOutputName(ParametersProvider)  +"'.";
            EventBus.NotifyCurrentActionChanged(actionDescription);

            try
            {
                var cancellationToken = cancellationTokenSource.Token;
                var totalDataLength = 0;

                var rowStart = 1;
                var partIndex = 0;

                var rows = new LinkedList<string[]>();

                // Automatic columns are used only when the user has not edited the columns, and a
                // null result becomes an empty list.
                if (!DataItem.HasEditColumns)
                {
                    DataItem.Columns = DataItem.GetAutomaticColumns(Logger, ParametersProvider) ?? new List<Column>();
                    if (DataItem.Columns != null)
                        DataItem.FixColumns(LogWarning, ParametersProvider);
                }

                // Runs after the columns are final, because the part size below depends on the
                // column count.
                AssignMissingAttributesToColumns();

                // The batch size keeps about one million cells per part. Example: 10 columns give
                // 100,000 rows per part. Max(1, …) avoids division by zero when there are no
                // columns.
                int maxNumberOfRows = 1000000 / Math.Max(1, DataItem.Columns.Count);

                using (var invalidFileLog = CreateLogFileWriter())
                {
                    using (var fileStream = new StreamReader(DataItem.GetPathUsingParameters(ParametersProvider), DataItem.GetFileEncoding(ParametersProvider, Logger)))
                    {
                        var @delimiter = DataItem.GetDelimiter(Logger, ParametersProvider);
                        // Setting BadDataFound to null makes CsvHelper ignore malformed fields
                        // instead of throwing.
                        var csvConfiguration = new Configuration
                        {
                            IgnoreQuotes = DataItem.IgnoreQuotes,
                            BadDataFound = null
                        };

                        // An empty delimiter keeps CsvHelper's default.
                        if (!string.IsNullOrEmpty(@delimiter))
                            csvConfiguration.Delimiter = @delimiter;

                        using (var csvParser = new CsvParser(fileStream, csvConfiguration))
                        {
                            while (true)
                            {
                                var row = csvParser.Read();
                                if (row == null || row.Length == 0) break;

                                // Only the first row can carry a byte order mark, and removing it
                                // stops the mark from becoming part of the first cell.
                                if (csvParser.Context.Row == 1)
                                    RemoveByteOrderMarkFromRow(row);

                                rows.AddLast(row);

                                // Context.Row counts every row read, including a header row.
                                // Example: with 100,000 rows per part, rows 1–100,000 form part 0
                                // and the next part starts at row 100,001.
                                if (csvParser.Context.Row % maxNumberOfRows == 0)
                                {
                                    // Cancellation is checked only at part boundaries, so up to
                                    // one batch of rows is read after a cancel request.
                                    cancellationToken.ThrowIfCancellationRequested();
                                    ProcessRows(rows, partIndex, rowStart, invalidFileLog, cancellationToken);
                                    rows = new LinkedList<string[]>();
                                    rowStart = csvParser.Context.Row + 1;
                                    partIndex++;
                                }
                            }

                            // Flushes the leftover rows as the last part. For a header-less item
                            // whose row counter stands at 1, a part is produced even if no rows
                            // were collected.
                            if (rows.Count > 0 || (!DataItem.HasHeaderRow && csvParser.Context.Row == 1))
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                                ProcessRows(rows, partIndex, rowStart, invalidFileLog, cancellationToken);
                                partIndex++;
                            }
                        }
                    }

                    // Read before the writer is disposed. Any bytes written mean at least one
                    // value was rejected.
                    totalDataLength = (int)invalidFileLog.BaseStream.Length;
                }

                if (totalDataLength > 0)
                    LogWarning("File '" + DataItem.GetOutputName(ParametersProvider) + "' from directory '" + DataItem.Title + "' contains invalid data.");
            }
            catch (OperationCanceledException)
            {
            }
            catch
            {
                cancellationTokenSource.Cancel();
                throw;
            }
        }

        protected override string ProcessingErrorMessage()
        {
            return "Error processing rows for file " + DataItem.GetPathUsingParameters(ParametersProvider) + ".";
        }

        /// <summary>
        /// Checked in order: the file exists; a declared header row implies a non-empty file;
        /// edited columns match the detected column count when detection succeeds.
        /// </summary>
        protected override void ValidateDataItem()
        {
            var filepath = DataItem.GetPathUsingParameters(ParametersProvider);
            if (!File.Exists(filepath))
                throw new Exception("Source file '" + filepath + "' cannot be located.");

            if (DataItem.HasHeaderRow && new FileInfo(filepath).Length == 0)
                throw new Exception("Source file '" + filepath + "' has a header row defined but is empty.");

            var automaticColumns = DataItem.GetAutomaticColumns(Logger, ParametersProvider);
            if (DataItem.HasEditColumns && automaticColumns != null && automaticColumns.Count != DataItem.Columns.Count)
                throw new Exception("Source file '" + filepath + "' does not match custom column mappings.");
        }

        protected override void WriteColumnHeaders(PipeDelimitedFileWriter outputFileWriter)
        {
            // Headers are written quote-wrapped from the Columns view, so date columns appear with
            // their rewritten "D2CSZ" type.
            foreach (var column in Columns)
                outputFileWriter.Write(column.ToString(), true);

            outputFileWriter.WriteLine("");
        }

        private static void RemoveByteOrderMarkFromRow(string[] row)
        {
            if (row[0].StartsWith("\uFEFF", StringComparison.InvariantCultureIgnoreCase))
                row[0] = row[0].Replace("\uFEFF", "");
        }
    }
}
