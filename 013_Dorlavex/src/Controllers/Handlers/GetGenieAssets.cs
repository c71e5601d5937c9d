/*
 * Loads the Genie app's external frontend assets and copies their head and body into a
 * GenieViewModel. The query carries no data because the page is fixed.
 */
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.ViewModels;
using Shared.CQS;
using System.Threading.Tasks;
using NLog;


namespace Dorlavex.Controllers.Handlers
{
    public class GetGenieAssetsQuery : IQuery<Task<GenieViewModel>>
    {
    }

    public class GetGenieAssets : IQueryHandler<GetGenieAssetsQuery, Task<GenieViewModel>>
    {
        /// <summary>
        /// One logger is shared by all instances of the handler.
        /// </summary>
        private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();

        public async Task<GenieViewModel> Handle(GetGenieAssetsQuery query)
        {
            try
            {
                var externalFrontendPage = ExternalFrontendPages.GenieApp;

                var loadedAssetContent = await new LoadExternalAssets().Handle(new LoadExternalAssetsQuery() { BaseUrl = GetFrontendAssetsUrl.GetBaseUrlForPage(externalFrontendPage) });

                return new GenieViewModel
                {
                    Head = loadedAssetContent.Head,
                    Body = loadedAssetContent.Body,
                };
            }
            catch (System.Exception exp)
            {
                // Any failure inside the try, including one from the asset load, is logged with
                // its message only. It is turned into an empty view model, so the caller never
                // sees the exception.
                s_logger.Error("Error while loading genie assets> {Message}", exp.Message);
                return new GenieViewModel();
            }
        }
    }
}
