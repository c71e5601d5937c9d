/*
 * Reads one worksheet through ExcelReader and hands its rows to the base class in batches of about
 * one million cells, each batch becoming one numbered part. The columns are detected again on each
 * run, then fixed and completed before reading. Rows that fail processing go to an invalid-values
 * log, whose final length decides whether a warning is raised. Cell values are converted to
 * strings under a fixed culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared;
using Shared.EventBus;
using Shared.Hashing;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public class SheetDataItemPartGenerator : AbstractTabularDataItemPartGenerator, IMd5Hashable
    {
        public SheetDataItemPartGenerator(
            SheetDataItem dataItem,
            ILogger logger,
            IParametersProvider parametersProvider,
            string invalidLogFilePath,
            SpreadsheetNumberColumnHandling spreadsheetNumberColumnHandling,
            IInvalidValuesLogFileStreamWriterProvider invalidValuesLogFileStreamWriterProvider,
            IEventBus eventBus)
            : base(dataItem, logger, parametersProvider, invalidValuesLogFileStreamWriterProvider, invalidLogFilePath)
        {
            SpreadsheetNumberColumnHandling = spreadsheetNumberColumnHandling;
            EventBus = eventBus;
        }

        public override IList<Column> Columns
        {
            // Returns the item's columns directly, with no rewriting of date types.
            get { return DataItem.Columns; }
        }

        protected SheetDataItem DataItem
        {
            get { return base.DataItem as SheetDataItem; }
        }

        private SpreadsheetNumberColumnHandling SpreadsheetNumberColumnHandling { get; }
        private IEventBus EventBus { get; }

        public string GetItemsMD5Hash()
        {
            // The hash is taken from the workbook path alone, so every sheet of the same workbook
            // gives the same hash.
            return MD5Utilities.GetMd5(DataItem.WorkbookPath);
        }

        protected override void CreateParts(CancellationTokenSource cancellationTokenSource)
        {
            // The generic text is used only when both the parent and sheet names are missing.
            var actionDescription = DataItem.ParentName == null && DataItem.SheetName == null
                ? "Creating parts for item."
                : "Creating parts for item '" + DataItem.GetOutputName(ParametersProvider)  +"'.";
            EventBus.NotifyCurrentActionChanged(actionDescription);

            try
            {
                var cancellationToken = cancellationTokenSource.Token;
                var totalDataLength = 0;

                var rowStart = 1;
                var partIndex = 0;

                var rows = new LinkedList<string[]>();
                // Chooses whether floating-point cells are rendered in decimal form when converted
                // to strings.
                var formatFloatsAsDecimal = SpreadsheetNumberColumnHandling == SpreadsheetNumberColumnHandling.Decimal;

                // Unlike the file generator, columns are always replaced by automatic detection
                // here, so edited columns are not kept.
                DataItem.Columns = DataItem.GetAutomaticColumns(Logger, ParametersProvider, SpreadsheetNumberColumnHandling) ?? new List<Column>();
                if (DataItem.Columns != null)
                    DataItem.FixColumns(LogWarning, ParametersProvider);

                AssignMissingAttributesToColumns();

                // Example: 20 columns give 50,000 rows per part. Max guards against zero columns.
                int maxNumberOfRows = 1000000 / Math.Max(1, DataItem.Columns.Count);

                using (var invalidFileLog = CreateLogFileWriter())
                {
                    // The culture scope covers all of the reading, so number and date formatting
                    // stays the same whatever the machine's culture.
                    using (CultureContext.AsDorlavexStandardCulture())
                    {
                        using (var workbook = new ExcelReader(DataItem.WorkbookPath))
                        {
                            // The header flag is passed to the reader, which decides how the
                            // header row affects the rows it returns.
                            workbook.LoadSheet(DataItem.SheetNumber, DataItem.HasHeaderRow);

                            foreach (var row in workbook)
                            {
                                rows.AddLast(row.Select(value => SheetDataItem.ValueToString(value, formatFloatsAsDecimal)).ToArray());

                                // Uses the reader's row number for batching. Cancellation is
                                // checked only when a part is flushed.
                                if (workbook.CurrentRowNumber%maxNumberOfRows == 0)
                                {
                                    cancellationToken.ThrowIfCancellationRequested();
                                    ProcessRows(rows, partIndex, rowStart, invalidFileLog, cancellationToken);
                                    rows = new LinkedList<string[]>();
                                    // The next part's starting row follows the last row counted by
                                    // the reader.
                                    rowStart = workbook.CurrentRowNumber + 1;
                                    partIndex++;
                                }
                            }

                            // Leftover rows form the last part. A header-less sheet stopped at row
                            // 1 yields a part even when no rows were collected.
                            if (rows.Count > 0 || (!DataItem.HasHeaderRow && workbook.CurrentRowNumber == 1))
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                                ProcessRows(rows, partIndex, rowStart, invalidFileLog, cancellationToken);
                                partIndex++;
                            }
                        }
                    }

                    // Read before the log writer is disposed, since bytes written mean some values
                    // were rejected.
                    totalDataLength = (int) invalidFileLog.BaseStream.Length;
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
            return string.Format("Error processing rows for sheet {0} of '{1}'.", DataItem.SheetNumber, DataItem.WorkbookPath);
        }

        /// <summary>
        /// Only checks that the workbook exists. Sheet and column checks happen while reading.
        /// </summary>
        protected override void ValidateDataItem()
        {
            var filepath = DataItem.WorkbookPath;
            if (!File.Exists(filepath))
                throw new System.Exception("Source file '" + filepath + "' cannot be located.");
        }

        protected override void WriteColumnHeaders(PipeDelimitedFileWriter outputFileWriter)
        {
            // Uses the default quote wrapping.
            foreach (var column in DataItem.Columns)
                outputFileWriter.Write(column.ToString());

            outputFileWriter.WriteLine("");
        }
    }
}
