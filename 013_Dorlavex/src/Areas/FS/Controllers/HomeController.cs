/*
 * Serves the financial statements front-end host page when its feature flag is on. It loads the
 * front-end app's asset content for the configured branch. It then builds a user model from
 * licences, a filtered set of profile settings, the user's language and time zone, and a settings
 * model from feature flags, version, licence name, user style settings and the federated API URL.
 * Both models are serialized to JSON on the FSHome view model, next to the asset body and a flag
 * for managing custom statements.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Dorlavex.Controllers;
using Dorlavex.Controllers.Handlers;
using Dorlavex.Json;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.Master.Values;
using Dorlavex.Models;
using Dorlavex.ViewModels;
using Dorlavex.MultiLingual;
using Dorlavex.SharedModels;
using Shared;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Mvc;
using Dorlavex.Identity;
using System.Threading.Tasks;
using NLog;
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Resources;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Areas.FS.Controllers
{
    public class HomeController : Base2Controller
    {
        private readonly IAuthorisationRequestor _applicationUser;
        private readonly IFeatureFlagRepository  _featureFlagRepository;
        private readonly ISystemSettingRepository _systemSettingRepository;
        private readonly ILicenceSettingContext _licenceSettings    ;
        private readonly IProfileSettingContext _profileSettingContext;
        private readonly IUserSettingRepository _userSettingRepository;
        private readonly IGlobalIdentifierLookup _globalIdentifierLookup;
        private readonly IFederatedApiSettingsRepository _federatedApiSettingsRepository;

        public HomeController(
            IAuthorisationRequestor applicationUser,
            IFeatureFlagRepository featureFlagRepository,
            ISystemSettingRepository systemSettingRepository,
            ILicenceSettingContext licenceSettings,
            IProfileSettingContext profileSettings,
            IUserSettingRepository userSettingRepository,
            IGlobalIdentifierLookup globalIdentifierLookup,
            IFederatedApiSettingsRepository federatedApiSettingsRepository
        )
        {
            _applicationUser = applicationUser;
            _featureFlagRepository = featureFlagRepository;
            _systemSettingRepository = systemSettingRepository;
            _licenceSettings = licenceSettings;
            _profileSettingContext = profileSettings;
            _userSettingRepository = userSettingRepository;
            _globalIdentifierLookup = globalIdentifierLookup;
            _federatedApiSettingsRepository = federatedApiSettingsRepository;
        }

        public async Task<ActionResult> Index()
        {
            // When the flag is off, the action throws NotFoundException with the page-not-found
            // text before any assets are fetched.
            if(!_featureFlagRepository.Feature_FSHome)
            {
                throw new NotFoundException(LanguageResources.Language.PageNotFound);
            }

            // The asset load is awaited before the models are built. Only its Body is used below.
            var loadedAssetContent = await new GetFsAppAssets().Handle(new GetFsAssetsQuery()
            {
                AppContext = AppContext,
                FSAppBranchIdentifier = _systemSettingRepository.FSAppBranchIdentifier,
            });

            // A user without a profile falls back to profile 0 through GetValueOrDefault. Only
            // settings whose names are in FSUserModel.ProfileSettingKeys are kept. Language falls
            // back to the default culture when there is no setting named Language or its value is
            // null.
            var user = new FSUserModel()
            {
                HasLicence = _licenceSettings.Licence_Financial_Statements,
                HasBfLicense = _licenceSettings.Licence_Budgeting_And_Forecasting,
                Profiles = _profileSettingContext.GetAllForProfile(_applicationUser.ProfileID.GetValueOrDefault()).Where(s => FSUserModel.ProfileSettingKeys.Contains(s.Name)).ToList(),
                Language = _userSettingRepository.GetAllSettingsForUser(AdministrableUserId.FromBypassAuth(_applicationUser.ID)).FirstOrDefault(setting => setting.Name == "Language")?.Value ?? LanguageHelper.GetDefaultCulture(),
                ID = _applicationUser.ID,
                Username = _applicationUser.Username,
                Type = "app",
                TimeZone = master.User.Timezone
            };

            // FeatureFlags holds the repository object itself, so Json.NET writes the public
            // readable properties of its runtime type when SettingsJson is built.
            var settingsModel = new FSSettingsModel
            {
                FeatureFlags = _featureFlagRepository,
                Version = AssemblyVersion.versionString,
                LicenceName = _licenceSettings.Licence_Name,
                UserSettings = FSUserStyleSettings.Retrieve(_userSettingRepository, _applicationUser.ID),
                FederatedApiUrl = _federatedApiSettingsRepository.FederatedApiUrl
            };

            // UserJson is serialized with the global identifier converter added to the standard
            // settings, while SettingsJson uses Json.NET defaults. The permission flag is read
            // from the already filtered profiles. It is false when the setting is absent or its
            // value is null. SingleOrDefault throws if that name appears more than once.
            var model = new FSHomeViewModel {
                Body = loadedAssetContent.Body,
                UserJson = JsonConvert.SerializeObject(user, GlobalIdentifierConverter.AsSerializerSettings(_globalIdentifierLookup, StandardJsonSerializerSettings.Settings)),
                SettingsJson = JsonConvert.SerializeObject(settingsModel),
                HasMangeStatementPermission = user.Profiles.SingleOrDefault(p => p.Name == "FinancialStatements_ManageCustomStatements")?.Value ?? false
            };

            return View("FSHome", model);
        }
    }
}
