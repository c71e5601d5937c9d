/*
 * Loads the FS app's external frontend assets only when the app settings enable it. The page is
 * built from a branch identifier, and its base URL is fetched through LoadExternalAssets.
 */
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.ViewModels;
using Shared.CQS;
using System.Threading.Tasks;

namespace Dorlavex.Controllers.Handlers
{
    public class GetFsAssetsQuery : IQuery<Task<LoadedAssetContent>>
    {
        public AppContext AppContext { get; set; }
        /// <summary>
        /// Passed to ExternalFrontendPages.FSAppPage to pick which branch's page is loaded.
        /// </summary>
        public string FSAppBranchIdentifier { get; set; }
    }

    public class GetFsAppAssets : IQueryHandler<GetFsAssetsQuery, Task<LoadedAssetContent>>
    {
        public async Task<LoadedAssetContent> Handle(GetFsAssetsQuery query)
        {
            // When the FS app is disabled, an empty LoadedAssetContent is returned and no assets
            // are requested.
            if (!query.AppContext.Settings.IsFSAppEnabled)
            {
                return new LoadedAssetContent();
            }

            var externalFrontendPage = ExternalFrontendPages.FSAppPage(query.FSAppBranchIdentifier);

            return await new LoadExternalAssets().Handle(new LoadExternalAssetsQuery() { BaseUrl = GetFrontendAssetsUrl.GetBaseUrlForPage(externalFrontendPage) });
        }
    }
}
