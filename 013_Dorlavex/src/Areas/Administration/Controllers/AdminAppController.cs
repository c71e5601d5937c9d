/*
 * Serves the admin app page only when the "new-admin-app" feature flag is on and a frontend assets
 * base URL is configured. In that case it loads the external head and body markup into the ViewBag
 * for the view; otherwise it redirects to /Home.
 */
using System.Threading.Tasks;
using System.Web.Mvc;
using OpenFeature;
using Dorlavex.Controllers.ExternalFrontendAssets;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class AdminAppController : BaseController
    {
        public AdminAppController(IFeatureClient featureClient)
        {
            this.FeatureClient = featureClient;
        }

        private IFeatureClient FeatureClient { get; }

        public async Task<ActionResult> Index()
        {
            this.Authorise();

            // The default of false means a flag that is missing or cannot be evaluated sends the
            // user to /Home.
            var adminAppNewEnabled = await this.FeatureClient.GetBooleanValue("new-admin-app", false);

            if (adminAppNewEnabled && !string.IsNullOrEmpty(GetFrontendAssetsUrl.LoadBaseUrl()))
            {
                var queryResult = await new LoadExternalAssets()
                    .Handle(new LoadExternalAssetsQuery()
                    {
                        BaseUrl = GetFrontendAssetsUrl.GetBaseUrlForPage(ExternalFrontendPages.AdminApp)
                    });

                ViewBag.Head = queryResult.Head;
                ViewBag.Body = queryResult.Body;

                return this.View();
            }

            return this.Redirect("/Home");
        }
    }
}
