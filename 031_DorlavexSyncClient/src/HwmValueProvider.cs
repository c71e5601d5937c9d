/*
 * Fetches high-water-mark values from the sync API, either for a preview by data source and item
 * name or for a stored item by ID. The preview and update paths first pass each filter value
 * through the parameters provider, producing new filter objects, while GetHwmValue sends the
 * filters it is given unchanged. UpdateHwmValue writes the fetched value into the ODBC query item
 * and logs the result. The data source name, API client and logger are set once at construction.
 */
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.Client.SyncApi;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.Logging.Logger;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public class HwmValueProvider : IHwmValueProvider
    {
        public HwmValueProvider(string dataSourceName, ISyncApiClient syncApiClient, ILogger logger)
        {
            DataSourceName = dataSourceName;
            SyncApiClient = syncApiClient;
            Logger = logger;
        }

        private string DataSourceName { get; }

        private ISyncApiClient SyncApiClient { get; }

        private ILogger Logger { get; }

        public Task<string> GetHwmValueForPreview(string itemName, string hwmColumnName, List<HwmFilterDto> hwmFilters, IParametersProvider parametersProvider)
        {
            var hwmFiltersForRequest = GetHwmFiltersForRequest(hwmFilters, parametersProvider);
            return SyncApiClient.GetHwmValueForPreviewAsync(DataSourceName, itemName, hwmColumnName, hwmFiltersForRequest);
        }

        public Task<string> GetHwmValue(int itemID, List<HwmFilterDto> hwmFilters)
        {
            return SyncApiClient.GetHwmValueAsync(itemID, hwmFilters);
        }

        /// <summary>
        /// Changes the passed item: the awaited value replaces HighWaterMarkValue even when it is
        /// null or empty.
        /// </summary>
        public async Task UpdateHwmValue(ODBCQueryDataItem odbcQueryDataItem, int itemID, IParametersProvider parametersProvider)
        {
            var hwmFiltersForRequest = GetHwmFiltersForRequest(odbcQueryDataItem.HwmFilters, parametersProvider);
            odbcQueryDataItem.HighWaterMarkValue = await GetHwmValue(itemID, hwmFiltersForRequest);

            if (string.IsNullOrEmpty(odbcQueryDataItem.HighWaterMarkValue))
            {
                Logger.Warn($"HWM retrieval returned null for item with ID: {itemID}");
            }
            else
            {
                Logger.Info($"HWM retrieval returned '{odbcQueryDataItem.HighWaterMarkValue}' for item ID: {itemID}");
            }
        }

        /// <summary>
        /// Returns a new list with one filter per input filter, in the same order, keeping
        /// SelectedHwmFilter and using the parameter-applied HwmFilterValue. This method does not
        /// change the input list or its items. hwmFilters must not be null because ForEach is
        /// called on it directly, and an empty list gives an empty list.
        /// </summary>
        private List<HwmFilterDto> GetHwmFiltersForRequest(List<HwmFilterDto> hwmFilters, IParametersProvider parametersProvider)
        {
            var hwmFiltersToRequest = new List<HwmFilterDto>();
            hwmFilters.ForEach(hwmf =>
            {
                var appliedFilter = parametersProvider.ApplyParameters(hwmf.HwmFilterValue, true);
                var hwmFilter = new HwmFilterDto
                {
                    SelectedHwmFilter = hwmf.SelectedHwmFilter,
                    HwmFilterValue = appliedFilter
                };
                hwmFiltersToRequest.Add(hwmFilter);
            });

            return hwmFiltersToRequest;
        }
    }
}
