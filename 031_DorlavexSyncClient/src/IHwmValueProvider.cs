/*
 * Fetches high-water-mark values, either for a preview by item name and column or by item ID, each
 * narrowed by HWM filters. It also updates the value for a query item.
 */
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.CrossRuntime.WebApi;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public interface IHwmValueProvider
    {
        Task<string> GetHwmValueForPreview(string itemName, string hwmColumnName, List<HwmFilterDto> hwmFilters, IParametersProvider parametersProvider);

        Task<string> GetHwmValue(int itemID, List<HwmFilterDto> hwmFilters);

        Task UpdateHwmValue(ODBCQueryDataItem odbcQueryDataItem, int itemID, IParametersProvider parametersProvider);
    }
}
