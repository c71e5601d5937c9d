/*
 * Streams the rows of an ODBC query data item into pipe-separated parts and hands them to
 * consumers through a bounded queue. GenerateParts may first refresh the Hwm value, then aligns
 * the columns and writes a header followed by rows into an in-memory UTF-8 buffer. A new part is
 * cut every 1000000 / column-count lines. Each part carries its index, the MD5 of its bytes and a
 * file name, and Add blocks while two parts are waiting in the queue. On success the queue is
 * marked complete; on other errors the shared cancellation source is cancelled and the error is
 * rethrown with the item's output name.
 */
using Dorlavex.Sync.Client.DataItems.DBExtraction;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.EventBus;
using Shared.Hashing;
using Shared.Logging.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.PartGenerators
{
    internal class ODBCQueryDataItemPartGenerator : IPartGenerator
    {
        public ODBCQueryDataItemPartGenerator(
            ODBCQueryDataItem odbcQueryDataItem,
            IDataReaderWrapper dataReaderWrapper,
            IHwmValueProvider hwmValueProvider,
            IParametersProvider parametersProvider,
            ColumnsAlignment columnsAlignment,
            int itemID,
            IEventBus eventBus)
        {
            OdbcQueryDataItem = odbcQueryDataItem;
            DataReaderWrapper = dataReaderWrapper;
            HwmValueProvider = hwmValueProvider;
            ParametersProvider = parametersProvider;
            ColumnsAlignment = columnsAlignment;
            ItemID = itemID;
            EventBus = eventBus;

            // A capacity of 2 applies backpressure: once two parts are waiting, the producer
            // blocks in Add until a consumer takes one or the token is cancelled.
            Queue = new BlockingCollection<PartQueueEntry>(2);
        }

        private ODBCQueryDataItem OdbcQueryDataItem { get; }
        private IDataReaderWrapper DataReaderWrapper { get; }
        private IHwmValueProvider HwmValueProvider { get; }
        private IParametersProvider ParametersProvider { get; }
        private ColumnsAlignment ColumnsAlignment { get; }
        private int ItemID { get; }
        private IEventBus EventBus { get; }

        public BlockingCollection<PartQueueEntry> Queue { get; }

        public IList<Column> Columns => OdbcQueryDataItem.Columns;

        public int WarningCount => ColumnsAlignment.WarningCount;

        /// <summary>
        /// The generator owns the data reader wrapper and the queue, so both are disposed here.
        /// </summary>
        public void Dispose()
        {
            DataReaderWrapper.Dispose();

            Queue?.Dispose();
        }

        public async Task GenerateParts(System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            // The Hwm value is updated before any rows are read, but only when a Hwm column is set
            // and the process type is not "ByDate".
            if (OdbcQueryDataItem.HighWaterMarkColumnName != null && OdbcQueryDataItem.IncrementalProcessType != "ByDate")
            {
                await HwmValueProvider.UpdateHwmValue(OdbcQueryDataItem, ItemID, ParametersProvider);
            }

            var eventText = OdbcQueryDataItem.Name == null
                    ? "Generating parts for item."
                    : $"Generating parts for item '{OdbcQueryDataItem.GetOutputName(ParametersProvider)}'.";
            EventBus.NotifyCurrentActionChanged(eventText);

            // Called before the column list is read and the rows are formatted; the result is
            // reported through WarningCount.
            ColumnsAlignment.CarryOut();

            var columns = OdbcQueryDataItem.Columns;
            var rows = new FormattedRows(new StringifiedRows(DataReaderWrapper.EnclosedDataReader), columns, true);

            var outputName = OdbcQueryDataItem.GetOutputName(ParametersProvider);

            var cancellationToken = cancellationTokenSource.Token;

            var partStream = new MemoryStream();
            var writer = CreateStreamWriter(partStream);

            try
            {
                // This is a budget of cells per part, turned into lines per part below; for
                // example, 4 columns give 250000 lines per part.
                int bufferSize = 1000000;
                int part = 0;
                int partLineCount = 0;

                // The header is written only into part 0 and counts as one of its lines, so with 4
                // columns part 0 holds the header and 249999 rows.
                writer.WriteLine(string.Join("|", columns));
                partLineCount++;

                foreach (var row in rows)
                {
                    writer.WriteLine(string.Join("|", row));
                    partLineCount++;

                    if (partLineCount % (bufferSize / columns.Count()) == 0)
                    {
                        // Disposing the writer flushes its buffer into the stream. The stream
                        // stays open because of leaveOpen, and MemoryStream.ToArray still works
                        // after the stream itself is disposed.
                        writer.Dispose();
                        partStream.Dispose();

                        // Cancellation is checked before each part is built; the
                        // OperationCanceledException is caught below and ends generation quietly.
                        cancellationToken.ThrowIfCancellationRequested();

                        var bytes = partStream.ToArray();
                        var part1 = new PartQueueEntry()
                        {
                            ItemPart = new Dorlavex.Sync.CrossRuntime.ItemPart()
                            {
                                Index = part,
                                Md5 = MD5Utilities.CalcMd5FromByteArray(bytes),
                                Bytes = bytes,
                                PartFileName = PartFileName(outputName, part)
                            }
                        };

                        // The next part gets a fresh stream and writer, so the UTF-8 preamble is
                        // written again at the start of each part.
                        partStream = new MemoryStream();
                        writer = CreateStreamWriter(partStream);

                        Queue?.Add(part1, cancellationToken);
                        part++;

                        // The count restarts at zero, so every later part holds exactly the
                        // computed number of rows.
                        partLineCount = 0;
                    }
                }

                writer.Dispose();
                partStream.Dispose();

                // A trailing part is emitted only when lines remain, so no empty part follows a
                // full one. A query with no rows still yields part 0 holding just the header.
                if (partLineCount > 0)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var bytes = partStream.ToArray();
                    var part2 = new PartQueueEntry()
                    {
                        ItemPart = new Dorlavex.Sync.CrossRuntime.ItemPart()
                        {
                            Index = part,
                            Md5 = MD5Utilities.CalcMd5FromByteArray(bytes),
                            Bytes = bytes,
                            PartFileName = PartFileName(outputName, part)
                        }
                    };

                    partStream = null;

                    Queue?.Add(part2, cancellationToken);
                }

                // Reached only on success; the cancellation path returns without calling
                // CompleteAdding.
                Queue.CompleteAdding();
            }
            catch (OperationCanceledException)
            {
                
            }
            catch (Exception ex)
            {
                // Cancelling the shared source stops the other side of the queue before the error
                // is wrapped with the item's output name and rethrown.
                cancellationTokenSource.Cancel();

                writer.Dispose();
                partStream.Dispose();

                throw new Exception($"Failed to generate part for item '{outputName}'.", ex);
            }
        }

        private static StreamWriter CreateStreamWriter(Stream stream)
        {
            // Encoding.UTF8 makes the writer emit a byte order mark at the start of each empty
            // stream, and leaveOpen lets the writer be disposed before the bytes are read.
            return new StreamWriter(stream, Encoding.UTF8, 1024, true);
        }

        private string PartFileName(string dataItemOutputName, int partNumber)
        {
            // For example, output name Sales and part 2 give Sales.2.psv.
            return $"{dataItemOutputName}.{partNumber}.psv";
        }
    }
}
