/*
 * Imports an uploaded text or spreadsheet file into items of a source, with one item for each
 * tabular data item the file yields. ProcessUploadedFile turns the file into data items, and
 * ProcessDataItem handles each one in turn. For each item it gets or creates the item and starts
 * its sync. It then runs a part generator and a part consumer on two long-running tasks that
 * cancel each other on failure. It rejects the upload if invalid rows were logged, and otherwise
 * processes and ends the sync. A failure marks the item failed and is rethrown, which stops the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Logging.Logger;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Master.Abstractions;

namespace Dorlavex.Master.Contexts.Item;

public class DirectUploadProcessor : IDirectUploadProcessor
{
    public DirectUploadProcessor(MasterContext masterContext, IInvalidValuesLogFileStreamWriterProvider invalidValuesLogFileStreamWriterProvider)
    {
        MasterContext = masterContext;

        InvalidValuesLogFileStreamWriterProvider = invalidValuesLogFileStreamWriterProvider;
    }

    private MasterContext MasterContext { get; set; }

    private IInvalidValuesLogFileStreamWriterProvider InvalidValuesLogFileStreamWriterProvider { get; }

    public IProcessUploadedFileResult ProcessUploadedFile(
        string uploadedFilePath,
        bool hasHeaderRow,
        string fileType,
        string dataItemName,
        int sourceID)
    {
        // The lookup runs before ProcessDataItem because that call creates a missing item, after
        // which every lookup would find one.
        var itemWasReplaced = false;
        var itemIds = new List<int>();

        // Get all data items
        List<TabularDataItem> dataItems;
        // "text" gives one data item for the whole file, "spreadsheet" gives one per child of the
        // spreadsheet, and any other value throws before anything is written.
        switch (fileType)
        {
            case "text":
                dataItems = new List<TabularDataItem>
                {
                    CreateFileDataItem(dataItemName, uploadedFilePath, hasHeaderRow)
                };
                break;
            case "spreadsheet":
                dataItems = CreateSheetDataItems(uploadedFilePath, dataItemName, hasHeaderRow);
                break;
            default:
                throw new Exception("Unsupported file type.");
        }

        var uploadDirectoryPath = Path.GetDirectoryName(uploadedFilePath);
        var source = MasterContext.Sources.GetByID(sourceID);
        // Process all data items
        // ReSharper disable once ForeachCanBePartlyConvertedToQueryUsingAnotherGetEnumerator
        foreach (var dataItem in dataItems)
        {
            // The same call with a no-op parameters provider is made in ProcessDataItem, so the
            // replacement check and the created item agree on the name.
            var outputName = dataItem.GetOutputName(new NoOpParametersProvider());
            var existingItemId = MasterContext.Items.FindItemIDBySourceNameAndItemName(source.Name, outputName);
            itemWasReplaced |= existingItemId != null;
            var itemId = ProcessDataItem(sourceID, dataItem, uploadDirectoryPath!);
            itemIds.Add(itemId);
        }

        return new ProcessUploadedFileResult()
        {
            ItemWasReplaced = itemWasReplaced,
            Items = itemIds
        };
    }

    /// <summary>
    /// An existing, non-empty log means the part generator recorded invalid rows. The outer message
    /// is the one FailItem stores, while the inner exception carries the log path and up to eleven
    /// lines of it.
    /// </summary>
    private static void CheckForInvalidRows(string invalidLogFilePath)
    {
        if (!File.Exists(invalidLogFilePath) || new FileInfo(invalidLogFilePath).Length == 0) return;

        var sep = Environment.NewLine;
        var extractLines = string.Join(sep, GetInvalidRowsExtract(invalidLogFilePath));
        throw new Exception(
            $"Unable to upload file.",
            new Exception(
                $"Invalid rows have been logged to {invalidLogFilePath}.{sep}Extract: {sep}{extractLines}{sep}"));
    }

    private static FileDataItem CreateFileDataItem(string dataItemName, string uploadedFilePath, bool hasHeaderRow)
    {
        var dataItem = new FileDataItem
        {
            Name = dataItemName,
            HasHeaderRow = hasHeaderRow,
            Path = uploadedFilePath,
            IsDesignerUpload = true,
        };
        return dataItem;
    }

    /// <summary>
    /// UpdateChildren fills Children from the file, and Cast throws InvalidCastException if any
    /// child is not a TabularDataItem.
    /// </summary>
    private static List<TabularDataItem> CreateSheetDataItems(string uploadedFilePath, string dataItemName, bool hasHeaderRow)
    {
#pragma warning disable CA2000
        NullLogger _logger = new NullLogger();
#pragma warning restore CA2000
        var dataItem = new SpreadsheetDataItem(uploadedFilePath)
        {
            Name = dataItemName,
            HasHeaderRow = hasHeaderRow,
            IsDesignerUpload = true
        };
        dataItem.UpdateChildren(_logger, new NoOpParametersProvider());

        return dataItem.Children.Cast<TabularDataItem>().ToList();
    }

    private static List<string> GetInvalidRowsExtract(string invalidLogPath)
    {
        using var reader = new StreamReader(invalidLogPath);
        var lines = new List<string>();
        for (var i = 0; i <= 10; i++)
        {
            var currentLine = reader.ReadLine();
            if (string.IsNullOrWhiteSpace(currentLine)) break;
            lines.Add(currentLine);
        }

        if (lines.Count > 10) lines.Add("See log for additional rows.");
        return lines;
    }

    /// <summary>
    /// Picks the generator by the data item's runtime type, and only the sheet generator receives
    /// the number-column handling setting. Both get the same invalid-row log path that
    /// CheckForInvalidRows reads afterwards.
    /// </summary>
    private IPartGenerator CreatePartGenerator(DataItem dataItem, string invalidLogFilePath, SpreadsheetNumberColumnHandling spreadsheetNumberColumnHandling)
    {
#pragma warning disable CA2000
        NullLogger _logger = new NullLogger();
#pragma warning restore CA2000
        var _eventBus = new NullEventBus();
        return dataItem switch
        {
            FileDataItem fileDataItem => new FileDataItemPartGenerator(fileDataItem, _logger,
                new NoOpParametersProvider(), invalidLogFilePath, InvalidValuesLogFileStreamWriterProvider, _eventBus),
            SheetDataItem sheetDataItem => new SheetDataItemPartGenerator(sheetDataItem, _logger,
                new NoOpParametersProvider(), invalidLogFilePath, spreadsheetNumberColumnHandling, InvalidValuesLogFileStreamWriterProvider, _eventBus),
            _ => throw new Exception("Unexpected data item type.")
        };
    }

    private void EndItemSync(ItemDto item, IPartGenerator partGenerator)
    {
        MasterContext.Items.Sync_End(item.ID, new ItemEndRequest()
        {
            WarningCount = partGenerator.WarningCount,
        });
    }

    private void FailItem(ItemDto item, string message)
    {
        MasterContext.Items.Sync_Fail(item.ID, message);
    }

    /// <summary>
    /// Names match case-insensitively, so an upload named "orders" reuses an existing "Orders".
    /// SingleOrDefault throws if two items differ only by case. A new item gets type "Standard" and
    /// is read back by the ID that Create leaves on itemDto.
    /// </summary>
    private ItemDto GetOrCreateItem(int sourceID, string itemName)
    {
        var items = MasterContext.Items.GetAllForSource(sourceID);
        if (items.Any(i => string.Equals(i.Name, itemName, StringComparison.OrdinalIgnoreCase)))
            return
                items.SingleOrDefault(i =>
                    string.Equals(i.Name, itemName, StringComparison.OrdinalIgnoreCase));

        var itemDto = new ItemDto { Name = itemName, SourceID = sourceID, Type = "Standard" };

        MasterContext.Items.Create(itemDto);

        return MasterContext.Items.GetByID(itemDto.ID);
    }

    /// <summary>
    /// Metadata and the sync start come before any part is stored. The invalid-row check waits
    /// until all parts are stored, and Sync_Process and Sync_End run only after it passes.
    /// GetOrCreateItem sits outside the try, so a failure there does not call FailItem.
    /// </summary>
    private int ProcessDataItem(int sourceID, TabularDataItem dataItem, string uploadDirectoryPath)
    {
        var item = GetOrCreateItem(sourceID, dataItem.GetOutputName(new NoOpParametersProvider()));

        try
        {
            var invalidLogFilePath = Path.Combine(uploadDirectoryPath, "InvalidRows.txt");
            var spreadsheetNumberColumnHandling = MasterContext.SystemSettingsRepository.DesignerUpload_SpreadsheetNumberColumnHandling;

            SetClientMetadata(item, dataItem);

            StartItemSync(item);

            var partGenerator = CreatePartGenerator(dataItem, invalidLogFilePath, spreadsheetNumberColumnHandling);

            // Start producer / consumer for part generation and processing
            using var generatePartsCancellationTokenSource = new CancellationTokenSource();
            using var processPartsCancellationTokenSource = new CancellationTokenSource();
            // StartNew with an async lambda returns a Task<Task>. Unwrap yields the inner task, so
            // WaitAll waits for GenerateParts to finish rather than for its first await. A
            // generator failure cancels the consumer's token so ProcessParts stops waiting on the
            // queue.
            var generatePartsTask = Task.Factory.StartNew(async () =>
            {
                try
                {
                    await partGenerator.GenerateParts(generatePartsCancellationTokenSource);
                }
                
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception)
                {
                    processPartsCancellationTokenSource.Cancel();
                    throw;
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Current).Unwrap();
            // A consumer failure cancels the generator's token so it stops producing parts that
            // nothing will read.
            var processPartsTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    ProcessParts(item, partGenerator, processPartsCancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception)
                {
                    generatePartsCancellationTokenSource.Cancel();
                    throw;
                }
                
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Current);
            try
            {
                // When one task fails, the other ends through its cancelled token, and both
                // outcomes arrive together in the AggregateException below.
                Task.WaitAll(generatePartsTask, processPartsTask);
            }
            catch (OperationCanceledException)
            {
                // Expected when a source token is cancelled due to an error in the opposite part task
                // Do nothing
            }
            catch (AggregateException ex)
            {
                // Any encompassed OperationCanceledException should get ignored here - The true exception in the aggregate will be thrown
                ex.ThrowFirstActualException();
            }

            CheckForInvalidRows(invalidLogFilePath);

            ProcessItem(item);

            EndItemSync(item, partGenerator);
        }
        catch (Exception ex)
        {
            // The caller still receives the original exception, and data items after this one in
            // ProcessUploadedFile are not processed.
            FailItem(item, ex.Message);
            throw;
        }

        return item.ID;
    }

    private void ProcessItem(ItemDto item)
    {
        MasterContext.Items.Sync_Process(item.ID);
    }

    /// <summary>
    /// Earlier parts are deleted first, so a replaced item keeps only this upload's parts. The loop
    /// ends when the queue is marked complete or the token is cancelled.
    /// </summary>
    private void ProcessParts(ItemDto item, IPartGenerator partGenerator, CancellationToken cancellationToken)
    {
        MasterContext.Items.DeleteParts(item.ID);

        foreach (var partEntry in partGenerator.Queue.GetConsumingEnumerable(cancellationToken))
        {
            var part = partEntry.ItemPart;
            // Columns are stored once, when part index 0 arrives, so the generator must have set
            // Columns by then. Sequence is the zero-based position, so the third column gets 2.
            if (part.Index == 0)
            {
                var columns = partGenerator.Columns.Select((col, idx) =>
                {
                    return new ColumnDto { ItemID = item.ID, Name = col.Name, Type = col.Type, Sequence = idx };
                });
                MasterContext.ItemStorageFactory.CreateSessionPartStorage(item.ID).StoreSessionColumns(columns);
            }

            // The storage setting is read for each part: "S3" streams the bytes through
            // UploadPart, and anything else hands the array to CaptureFilePart.
            if (MasterContext.SystemSettingsRepository.Sync_Storage_Provider == "S3")
            {
                using var stream = new MemoryStream(part.Bytes!);
                MasterContext.Items.UploadPart(item.ID, part.Index, stream, FileType.Data, SyncProcessingStrategy.Standard);
            }
            else
            {
                MasterContext.Items.CaptureFilePart(item.ID, part.Index, part.Bytes!);
            }
        }
    }

    private void SetClientMetadata(ItemDto item, TabularDataItem dataItem)
    {
        MasterContext.Items.UpdateClientMetadata(item.ID, dataItem.GetClientMetadata(new NoOpParametersProvider()));
    }

    private void StartItemSync(ItemDto item)
    {
        MasterContext.Items.Sync_Start(item.ID, "DirectUpload", true, SyncProcessingStrategy.Standard);
    }

    private class ProcessUploadedFileResult : IProcessUploadedFileResult
    {
        public bool ItemWasReplaced { get; set; }

        public IList<int> Items { get; set; }
    }
}
