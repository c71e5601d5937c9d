/*
 * Covers the client's calls to the server. It creates and reads sources and items, and starts,
 * ends, fails or cancels their syncs. It also uploads and deletes item parts, posts columns and
 * log entries, and looks up high-water-mark values. Through IRealTimeSyncApiClient it also posts
 * real-time record batches. Sources are found by name or by id, and items by id or through their
 * source.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Sync.Client.SyncApi
{
    /// <summary>
    /// The server's sync API (api/sources, api/items) as the sync client uses it.
    /// </summary>
    public interface ISyncApiClient : IRealTimeSyncApiClient
    {
        Task CancelSourceSyncAsync(SourceDto source);
        Task<ItemDto> CreateItemAsync(int sourceID, ItemDto item);
        Task CreateLogEntriesAsync(SourceDto source, IEnumerable<LogEntryDto> entries);
        Task<SourceDto> CreateSourceAsync(SourceDto source);
        Task DeletePartAsync(ItemPart part);
        /// <summary>
        /// warningCount is optional; leaving it out passes null.
        /// </summary>
        Task EndItemSyncAsync(ItemDto item, int? warningCount = null);
        Task EndSourceSyncAsync(SourceDto source);
        Task FailItemSyncAsync(ItemDto item, string message);
        Task FailSourceSyncAsync(SourceDto source, string message);
        Task<List<CustomPeriodType>> GetCustomPeriodTypesAsync();
        /// <summary>
        /// Takes source, item and column names instead of an item id, unlike GetHwmValueAsync.
        /// </summary>
        Task<string> GetHwmValueForPreviewAsync(string sourceName, string itemName, string hwmColumnName, List<HwmFilterDto> hwmFilters);
        Task<string> GetHwmValueAsync(int itemID, List<HwmFilterDto> hwmFilters);
        Task<int> GetRowCountAtMaxHwm(int itemID, List<HwmFilterDto> hwmFilters);
        Task<ItemDto> GetItemAsync(int itemID);
        Task<IEnumerable<ItemDto>> GetItemsAsync(SourceDto source);
        Task<IEnumerable<ItemDto>> GetItemsThatAreUsedAsync(SourceDto source);
        Task<IEnumerable<ItemPart>> GetPartsAsync(ItemDto item);
        Task<string> GetDorlavexVersionAsync();
        /// <summary>
        /// Returns a Result, so a failure can come back as a value the caller checks instead of an
        /// exception.
        /// </summary>
        Task<Result<Uri>> GetSyncClientDownloadUrl();
        Task<SourceDto> GetSourceAsync(string sourceName);
        Task<SourceDto> GetSourceAsync(int sourceID);
        /// <summary>
        /// Takes the patch as an untyped object and returns an ItemDto.
        /// </summary>
        Task<ItemDto> PatchItemAsync(int itemID, object itemPatch);
        Task PostColumnsAsync(int itemID, IEnumerable<ColumnDto> columns);
        Task ProcessItemAsync(ItemDto item);
        Task ProcessSourceAsync(SourceDto source);
        Task QueueItemsAsync(IEnumerable<ItemDto> items);
        Task StartItemSyncAsync(ItemDto item);
        Task StartSourceSyncAsync(SourceDto source, ISyncClientInfo syncClientInfo);
        Task PostNonSessionErrorAsync(SourceDto source, string message);
        /// <summary>
        /// Sends the bytes with a part name alongside both the ItemDto and the ItemPart.
        /// </summary>
        Task UploadPartAsync(ItemDto item, ItemPart part, string partName, byte[] bytes);
        Task UploadSyncFileAsync(SourceDto source, string syncFileXML, string fileName);
    }
}
