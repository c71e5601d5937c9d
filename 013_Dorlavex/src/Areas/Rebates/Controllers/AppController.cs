/*
 * Serves the rebates front-end host page. Users without rebates access are redirected to the root
 * Home page. Others get the external front-end's head and body, loaded from a base URL derived
 * from the configured rebates branch. The page also receives JSON for the user and the rebates
 * feature flags, a link to the main app and the app version, all rendered by the RebatesLanding
 * view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Dorlavex.Controllers;
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Dorlavex.ViewModels;
using Dorlavex.MultiLingual;
using Dorlavex.SharedModels;
using Newtonsoft.Json;
using Dorlavex.Json;
using Shared.Extensions; 
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Areas.Rebates.Controllers
{
    public class AppController : Base2Controller
    {
        public AppController(
            IAuthorisationRequestor applicationUser,
            ISystemSettingRepository systemSettingRepository,
            IUserSettingRepository userSettingRepository,
            IGlobalIdentifierLookup globalIdentifierLookup,
            IRebatesFeatureFlagsProvider rebatesFeatureFlagsProvider)
        {
            ApplicationUser = applicationUser;
            SystemSettingRepository = systemSettingRepository;
            UserSettingRepository = userSettingRepository;
            GlobalIdentifierLookup = globalIdentifierLookup;
            _rebatesFeatureFlagsProvider = rebatesFeatureFlagsProvider;
        }

        private IAuthorisationRequestor ApplicationUser { get; }
        private ISystemSettingRepository SystemSettingRepository { get; }
        private IUserSettingRepository UserSettingRepository { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }
        private readonly IRebatesFeatureFlagsProvider _rebatesFeatureFlagsProvider;

        public async Task<ActionResult> Index()
        {
            if (!AppContext.IsRebatesAccessibleToCurrentUser())
            {
                // area is set to empty so the redirect leaves the Rebates area for the root Home
                // controller. Without it, MVC would keep the current area and look for a Home
                // controller inside Rebates.
                return RedirectToAction("Index", "Home", new { area = string.Empty });
            }

            var moduleType = Dorlavex.Controllers.ExternalFrontendAssets.ExternalFrontendPages.RebatesAppPage(
                SystemSettingRepository.RebatesAppBranchIdentifier
            );

            var loadedAssetContent = await new LoadExternalAssets().Handle(
                new LoadExternalAssetsQuery()
                {
                    BaseUrl = GetFrontendAssetsUrl.GetBaseUrlForPage(moduleType),
                }
            );
            
            // Language comes from the user's setting named Language. It falls back to the default
            // culture when no such setting exists or its value is null.
            var user = new RebatesUserModel()
            {
                ID = ApplicationUser.ID,
                Username = ApplicationUser.Username,
                Language =
                    UserSettingRepository.GetAllSettingsForUser(AdministrableUserId.FromBypassAuth(ApplicationUser.ID))
                        .FirstOrDefault(setting => setting.Name == "Language")?.Value
                    ?? LanguageHelper.GetDefaultCulture()
            };

            var featureFlags = _rebatesFeatureFlagsProvider.GetFeatureFlagValues();
            
            // UserJson uses the global identifier converter on top of the standard settings, and
            // FeatureFlags uses Json.NET defaults. DorlavexUrl is built with an empty area, so it
            // points at the root Home page rather than at this area's HomeController.
            var model = new RebatesAppViewModel()
            {
                PageTitle = LanguageResources.Language.Projects,
                Body = loadedAssetContent.Body,
                Head = loadedAssetContent.Head,
                UserJson = JsonConvert.SerializeObject(user, GlobalIdentifierConverter.AsSerializerSettings(GlobalIdentifierLookup, StandardJsonSerializerSettings.Settings)),
                DorlavexUrl = Url.Action("Index", "Home", new { area = "" }),
                DorlavexVersion = AssemblyVersion.versionString,
                FeatureFlags = JsonConvert.SerializeObject(featureFlags)
            };

            return View("RebatesLanding", model);
        }
    }
}
