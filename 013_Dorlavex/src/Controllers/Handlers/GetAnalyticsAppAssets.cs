/*
 * Query and handler that load the analytics app's external frontend assets: the handler takes the
 * fixed AnalyticsApp page, turns it into a base URL and hands that to a new LoadExternalAssets
 * handler, returning its content.
 */
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Master.Repositories;
using Shared.CQS;
using System.Threading.Tasks;

namespace Dorlavex.Controllers.Handlers
{
    public class GetAnalyticsAppAssetsQuery : IQuery<Task<LoadedAssetContent>>
    {
        public AppContext AppContext { get; set; }
        public ISystemSettingRepository SystemSettingsRepository { get; set; }
    }

    public class GetAnalyticsAppAssets : IQueryHandler<GetAnalyticsAppAssetsQuery, Task<LoadedAssetContent>>
    {
        public async Task<LoadedAssetContent> Handle(GetAnalyticsAppAssetsQuery query)
        {
            var externalFrontendPage = ExternalFrontendPages.AnalyticsApp;

            // No feature setting is checked first, and any exception from loading reaches the
            // caller, unlike the Genie handler, which catches it.
            return await new LoadExternalAssets().Handle(new LoadExternalAssetsQuery() { BaseUrl = GetFrontendAssetsUrl.GetBaseUrlForPage(externalFrontendPage) });
        }
    }
}
