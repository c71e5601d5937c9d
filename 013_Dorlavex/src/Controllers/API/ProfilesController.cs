/*
 * Web API endpoints manage non-user profiles together with their profile settings. Profiles go
 * through AppContext.Master.Profiles, while settings go through the injected setting contexts and
 * SetProfileSettingsHandler. Every response is built by ContextToApi, which attaches settings only
 * when asked. Post and Put follow the same order: authorise the whole settings list, save the
 * profile, point each setting at the profile's ID, write the settings, then re-read the profile
 * with its settings for the response.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Handlers.ProfileSettings;
using Dorlavex.Master.Models;
using Dorlavex.Security.AntiForgery;
using Shared.Exceptions;
using Shared.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Http;
using Dorlavex.Models.Swagger;
using Swashbuckle.Swagger.Annotations;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/profiles")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal | SwaggerApiVersion.Public)]
    public class ProfilesController : BaseApiController
    {
        public class ApiProfile : Profile
        {
            public IEnumerable<ProfileSetting> Settings { get; set; }

            // Hide the settings when using GetAllNonUserProfiles
            public bool ShouldSerializeSettings()
            {
                return Settings != null;
            }
        }

        public ProfilesController(IProfileSettingContext profileSettings, ILicenceSettingContext licenceSettings, Master.Authorisers.IUserAuthoriser userAuthoriser)
        {
            ProfileSettings = profileSettings;
            LicenceSettings = licenceSettings;
            UserAuthoriser = userAuthoriser;
        }

        private IProfileSettingContext ProfileSettings { get; }
        private ILicenceSettingContext LicenceSettings { get; }
        private Master.Authorisers.IUserAuthoriser UserAuthoriser { get; }

        /// <summary>
        /// Copies the profile into a new ApiProfile. Settings are fetched by the copied ID only
        /// when includeSettings is true; otherwise Settings stays null and is not serialized.
        /// </summary>
        public static ApiProfile ContextToApi(IProfileSettingContext profileSettings, Profile profile, bool includeSettings = false)
        {
            var apiProfile = new ApiProfile();
            apiProfile.CopyProperties(profile);
            if(includeSettings)
                apiProfile.Settings = profileSettings.GetAllForProfile(apiProfile.ID);

            return apiProfile;
        }

        [HttpDelete]
        [Route("{profileID}")]
        public void DeleteProfileById(int profileID)
        {
            AppContext.Master.Profiles.Delete(profileID);
        }

        [HttpDelete]
        [Route("")]
        public void DeleteProfilesByIds([FromUri]List<int> ids)
        {
            AppContext.Master.Profiles.Delete(ids);
        }

        [HttpGet]
        [Route("{profileID}")]
        public ApiProfile GetProfileById(int profileID, bool includeSettings = false)
        {
            // Resolves to the private two-argument overload, which supplies this controller's
            // ProfileSettings.
            return ContextToApi(
                AppContext.Master.Profiles.GetByID(profileID),
                includeSettings
                );
        }

        [HttpGet]
        [Route("name/{profileName}")]
        [Description("Gets a profile based on the name.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, null, null, null)]
        [SwaggerProduces(new[] { "application/json" })]
        public ApiProfile GetProfileByName(string profileName, bool includeSettings = false)
        {
            return ContextToApi(
                AppContext.Master.Profiles.GetByName(profileName),
                includeSettings
                );
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<ApiProfile> Get(int skip = 0, int take = 0, string sortColumn = null, bool sortDescending = false, bool includeSettings = false)
        {
            var pageRequest = new Shared.Helpers.PageRequest
            {
                SortColumn = sortColumn,
                SortDescending = sortDescending,
                Skip = skip,
                Take = take
            };

            var pageResult = AppContext.Master.Profiles.GetAllNonUserProfiles(pageRequest);

            // The page's TotalCount goes to AddEnumerableHeaders, while the body carries only the
            // returned Results.
            AddEnumerableHeaders(pageResult.TotalCount);

            return pageResult.Results.Select(p => ContextToApi(p, includeSettings));
        }

        [HttpPost]
        [DorlavexApiAntiForgery]
        [Route("")]
        public ApiProfile Post(ApiProfile profileAndSettings)
        {
            // A plain Profile is built so that Create receives only profile fields, not the
            // settings list.
            var profile = new Profile();

            profile.CopyProperties(profileAndSettings);
            // A missing list becomes empty, so the authorisation, the loop and the handler below
            // need no null checks.
            profileAndSettings.Settings = profileAndSettings.Settings ?? Enumerable.Empty<ProfileSetting>();
            // Authorisation runs before Create, so a refused request writes neither the profile
            // nor any setting.
            AuthoriseProfileSettingsMutation(profileAndSettings.Settings.ToArray());

            AppContext.Master.Profiles.Create(profile);

            foreach (var setting in profileAndSettings.Settings)
                setting.ProfileID = profile.ID;

            new SetProfileSettingsHandler(ProfileSettings, LicenceSettings, AppContext.Master.AuthorisationRequestor).SetSettings(profileAndSettings.Settings);

            // Re-reads from the store so the response shows the saved state, with settings
            // included.
            return ContextToApi(AppContext.Master.Profiles.GetByID(profile.ID), true);
        }

        [HttpPut]
        [Route("{profileID}")]
        public ApiProfile Put(int profileID, [FromBody]ApiProfile profileAndSettings)
        {
            // The route ID overrides any ID in the body before the update and the settings
            // linking.
            profileAndSettings.ID = profileID;
            profileAndSettings.Settings = profileAndSettings.Settings ?? Enumerable.Empty<ProfileSetting>();
            AuthoriseProfileSettingsMutation(profileAndSettings.Settings.ToArray());
            AppContext.Master.Profiles.Update(profileAndSettings);

            foreach (var setting in profileAndSettings.Settings)
                setting.ProfileID = profileAndSettings.ID;
            
            new SetProfileSettingsHandler(ProfileSettings, LicenceSettings, AppContext.Master.AuthorisationRequestor).SetSettings(profileAndSettings.Settings);

            return ContextToApi(AppContext.Master.Profiles.GetByID(profileAndSettings.ID), true);
        }

        ApiProfile ContextToApi(Profile profile, bool includeSettings = false)
        {
            return ContextToApi(ProfileSettings, profile, includeSettings);
        }

        void AuthoriseProfileSettingsMutation(params ProfileSetting[] profileSettings)
        {
            var profileSettingNameValueDictionary = profileSettings.ToDictionary(
                profileSetting => profileSetting.Name,
                profileSetting => profileSetting.Value);

            var currentUserCanAssignProfileSettings = UserAuthoriser.CurrentUserCanAssignProfileSettings(profileSettingNameValueDictionary);

            // A false answer ends the request with NotAuthorisedException before the callers save
            // anything.
            if (!currentUserCanAssignProfileSettings)
                throw new NotAuthorisedException();
        }
    }
}
