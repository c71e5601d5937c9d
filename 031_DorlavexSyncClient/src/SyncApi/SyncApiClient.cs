/*
 * Turns each sync operation into one REST call relative to the HTTP client's base address, leaving
 * serialization, transport and error handling to the injected ITypedHttpClient. Numeric IDs are
 * placed straight into the path, while names in query strings are URL-encoded. The high-water-mark
 * lookups and the source lookup by name turn a 404 HttpResponseException into null, and other
 * failures propagate to the caller. GetSyncClientDownloadUrl is the one multi-step method: it
 * reads the server version, builds an installer file name from the brand and process word size,
 * and probes the archive with a HEAD request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.SyncApi.Exceptions;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Environment = System.Environment;

namespace Dorlavex.Sync.Client.SyncApi
{
    public class SyncApiClient : ISyncApiClient, IRealTimeSyncApiClient
    {
        public SyncApiClient(ITypedHttpClient typedHttpClient, IWordSizeProvider wordSizeProvider, Branding.IBrandProvider brandingProvider, System.Threading.CancellationToken cancellationToken)
        {
            TypedHttpClient = typedHttpClient;
            CancellationToken = cancellationToken;
            WordSizeProvider = wordSizeProvider;
            BrandingProvider = brandingProvider;
        }

        /// <summary>
        /// Fixed at construction and forwarded only to the HEAD probe, the part upload and the
        /// sync-file upload. All other calls are issued without it here.
        /// </summary>
        private System.Threading.CancellationToken CancellationToken { get; }
        private ITypedHttpClient TypedHttpClient { get; }
        private IWordSizeProvider WordSizeProvider { get; }
        private Branding.IBrandProvider BrandingProvider { get; }

        public async Task CancelSourceSyncAsync(SourceDto source)
        {
            // Only source.ID is read, so a null source throws NullReferenceException before any
            // request is sent.
            await TypedHttpClient.PostAsync($"api/sources/{source.ID}/cancel");
        }

        public async Task<ItemDto> CreateItemAsync(int sourceID, ItemDto item)
        {
            // The two type arguments are the body type sent and the type the reply is read as.
            // Here both are ItemDto.
            return await TypedHttpClient.PostAsync<ItemDto, ItemDto>($"api/sources/{sourceID}/items", item);
        }

        public async Task CreateLogEntriesAsync(SourceDto source, IEnumerable<LogEntryDto> entries)
        {
            await TypedHttpClient.PostAsync($"api/sources/{source.ID}/logs", entries);
        }

        public async Task<SourceDto> CreateSourceAsync(SourceDto source)
        {
            return await TypedHttpClient.PostAsync<SourceDto, SourceDto>("api/sources", source);
        }

        public async Task DeletePartAsync(ItemPart part)
        {
            await TypedHttpClient.DeleteAsync($"api/items/{part.ItemID}/parts/{part.Index}");
        }

        public async Task EndItemSyncAsync(ItemDto item, int? warningCount = null)
        {
            // The warning count goes in the body rather than the URL, and a null value is passed
            // on as is.
            var requestBody = new ItemEndRequest { WarningCount = warningCount };
            await TypedHttpClient.PostAsync($"api/items/{item.ID}/end", requestBody);
        }

        public async Task EndSourceSyncAsync(SourceDto source)
        {
            await TypedHttpClient.PostAsync($"api/sources/{source.ID}/end");
        }

        public async Task FailItemSyncAsync(ItemDto item, string message)
        {
            var requestBody = new ItemFailRequest { Message = message };
            await TypedHttpClient.PostAsync($"api/items/{item.ID}/fail", requestBody);
        }

        public async Task FailSourceSyncAsync(SourceDto source, string message)
        {
            var requestBody = new SourceFailRequest { Message = message };
            await TypedHttpClient.PostAsync($"api/sources/{source.ID}/fail", requestBody);
        }

        public async Task<List<CustomPeriodType>> GetCustomPeriodTypesAsync()
        {
            return await TypedHttpClient.GetAsync<List<CustomPeriodType>>("api/custom-period-types");
        }

        /// <summary>
        /// The preview form names the source, item and column in the query instead of an item ID.
        /// Each value is URL-encoded, so a name like A&amp;B is sent as A%26B and cannot split the
        /// query string.
        /// </summary>
        public async Task<string> GetHwmValueForPreviewAsync(string sourceName, string itemName, string hwmColumnName,
            List<HwmFilterDto> hwmFilters)
        {
            try
            {
                return await TypedHttpClient.PostAsync<List<HwmFilterDto>, string>($"api/items/statistics/high-water-mark/preview?sourcename={WebUtility.UrlEncode(sourceName)}&itemname={WebUtility.UrlEncode(itemName)}&colname={WebUtility.UrlEncode(hwmColumnName)}", hwmFilters);
            }
            catch (HttpResponseException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        public async Task<string> GetHwmValueAsync(int itemID, List<HwmFilterDto> hwmFilters)
        {
            try
            {
                return await TypedHttpClient.PostAsync<List<HwmFilterDto>, string>(
                    $"api/items/{itemID}/statistics/high-water-mark",
                    hwmFilters);
            }
            catch (HttpResponseException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the two high-water-mark lookups above, a 404 here is not caught and reaches the
        /// caller.
        /// </summary>
        public async Task<int> GetRowCountAtMaxHwm(int itemID, List<HwmFilterDto> hwmFilters)
        {
            return await TypedHttpClient.PostAsync<List<HwmFilterDto>, int>(
                    $"api/items/{itemID}/statistics/row-count-at-max-hwm",
                    hwmFilters);
        }

        public async Task<ItemDto> GetItemAsync(int itemID)
        {
            return await TypedHttpClient.GetAsync<ItemDto>($"api/items/{itemID}");
        }

        public async Task<IEnumerable<ItemDto>> GetItemsAsync(SourceDto source)
        {
            return await TypedHttpClient.GetAsync<IEnumerable<ItemDto>>(
                $"api/sources/{source.ID}/items");
        }

        public async Task<IEnumerable<ItemDto>> GetItemsThatAreUsedAsync(SourceDto source)
        {
            return await TypedHttpClient.GetAsync<IEnumerable<ItemDto>>($"api/sources/{source.ID}/used-items");
        }

        public async Task<IEnumerable<ItemPart>> GetPartsAsync(ItemDto item)
        {
            return await TypedHttpClient.GetAsync<IEnumerable<ItemPart>>($"api/items/{item.ID}/parts");
        }

        public async Task<string> GetDorlavexVersionAsync()
        {
            return await TypedHttpClient.GetAsync<string>($"version");
        }

        public async Task<Result<Uri>> GetSyncClientDownloadUrl()
        {
            const string baseUrl = "https://installers-archive.example/";
            // Example: with an installer base name B and a server version V, a 32-bit process
            // gives B (V, x86).zip and a 64-bit one gives B (V).zip, appended to the archive base
            // address.
            var installerBaseName = BrandingProvider.GetBrand().Installers.SyncInstallerExecutableBase;

            var dorlavexVersion = await GetDorlavexVersionAsync();
            // A null version ends with a failed Result before any URL is built. Errors thrown by
            // the version request itself are not caught here.
            if (dorlavexVersion == null) return Result.Failure<Uri>("Could not get server version.");

            var is32Bit = !WordSizeProvider.Is64Bit ? ", x86" : "";
            var installer = installerBaseName + " (" + dorlavexVersion + is32Bit + ").zip";
            var uri = new Uri(baseUrl + installer);

            // HEAD checks that the installer exists without downloading it, and it takes an
            // absolute URI rather than a path under the service base address.
            var responseMessage = await TypedHttpClient.HeadAsync(uri, CancellationToken);

            // Only exactly 200 counts as found. Any other status the call returns gives a failed
            // Result rather than an exception.
            return responseMessage.StatusCode == HttpStatusCode.OK
                ? Result.Success(uri)
                : Result.Failure<Uri>("No matching version found.");
        }

        public async Task<SourceDto> GetSourceAsync(string sourceName)
        {
            try
            {
                return await TypedHttpClient.GetAsync<SourceDto>($"api/sources?name={WebUtility.UrlEncode(sourceName)}");
            }
            catch (HttpResponseException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                // The service answers 404 for a name it doesn't hold; callers read null as "no such
                // source" (the batch sync then creates it).
                return null;
            }
        }

        public async Task<SourceDto> GetSourceAsync(int sourceID)
        {
            return await TypedHttpClient.GetAsync<SourceDto>($"api/sources/{sourceID}");
        }

        public async Task<ItemDto> PatchItemAsync(int itemID, object itemPatch)
        {
            // The patch is sent as an untyped object, so whatever members it has are what the
            // service receives. The reply is read as an ItemDto.
            return await TypedHttpClient.PatchAsync<object, ItemDto>($"api/items/{itemID}", itemPatch);
        }

        public async Task PostColumnsAsync(int itemID, IEnumerable<ColumnDto> columns)
        {
            await TypedHttpClient.PostAsync($"api/items/{itemID}/columns", columns);
        }

        public async Task PostRealTimeUpdate(int itemID, ItemData realTimeUpdate)
        {
            await TypedHttpClient.PostAsync($"api/items/{itemID}/records", realTimeUpdate);
        }

        public async Task ProcessItemAsync(ItemDto item)
        {
            await TypedHttpClient.PostAsync($"api/items/{item.ID}/process");
        }

        public async Task ProcessSourceAsync(SourceDto source)
        {
            await TypedHttpClient.PostAsync($"api/sources/{source.ID}/process");
        }

        public async Task QueueItemsAsync(IEnumerable<ItemDto> items)
        {
            // Only the IDs are sent, so items with IDs 4 and 7 give a body of the sequence 4, 7.
            // The Select is lazy, so items is enumerated when the body is serialized, not here.
            await TypedHttpClient.PostAsync("api/items/queue", items.Select(item => item.ID));
        }

        public async Task StartItemSyncAsync(ItemDto item)
        {
            await TypedHttpClient.PostAsync($"api/items/{item.ID}/start");
        }

        public async Task StartSourceSyncAsync(SourceDto source, ISyncClientInfo syncClientInfo)
        {
            // Identifies the calling client to the service by machine name, client name and client
            // version text.
            var requestBody = new SourceStartRequest
            {
                ClientHostname = Environment.MachineName,
                ClientName = syncClientInfo.GetName(),
                ClientVersion = syncClientInfo.GetVersion().ToString()
            };
            await TypedHttpClient.PostAsync($"api/sources/{source.ID}/start", requestBody);
        }

        public async Task PostNonSessionErrorAsync(SourceDto source, string message)
        {
            var requestBody = new NonSessionClientError { Message = message };
            await TypedHttpClient.PostAsync($"api/sources/{source.ID}/non-session-client-error", requestBody);
        }

        public async Task UploadPartAsync(ItemDto item, ItemPart part, string partName, byte[] bytes)
        {
            // part.Index chooses the part's slot in the URL and partName labels the uploaded
            // bytes. The stored cancellation token lets a long upload be abandoned.
            await TypedHttpClient.PostFileAsync($"api/items/{item.ID}/parts/{part.Index}", bytes, partName,
                CancellationToken);
        }

        public async Task UploadSyncFileAsync(SourceDto source, string syncFileXML, string fileName)
        {
            // The XML text is sent with the given file name and the stored cancellation token.
            await TypedHttpClient.PostXMLAsync($"api/sources/{source.ID}/syncFile", syncFileXML, fileName, CancellationToken);
        }
    }
}
