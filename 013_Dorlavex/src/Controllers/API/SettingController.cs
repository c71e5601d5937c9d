/*
 * Web API endpoints read and change settings at two levels: per-user settings, managed by the
 * current user, and global settings, which require AuthoriseWriteGlobal before any write. Writes
 * other than the user-setting delete set ChangedBy to the session principal's text, falling back
 * to AppContext.Username. User-level changes are also logged with the caller's parsed User-Agent.
 * Reading global settings by name is limited to the visibility controller's allowed names.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Swagger;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.AntiForgery;
using Shared.Exceptions;
using Shared.Helpers;
using Swashbuckle.Swagger.Annotations;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NLog;
using Dorlavex.Loggers;
using UAParser;
using NLogger = NLog.LogManager;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/settings")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal | SwaggerApiVersion.Public)]
    public class SettingController : BaseApiController
    {
        public SettingController(
            IBaseSettingContext baseSettings,
            IUserSettingRepository userSettingRepository,
            ISettingContext settings,
            Master.Authorisers.ISettingsAuthoriser settingsAuthoriser,
            ISessionContext sessionContext,
            ISessionPrincipalProvider sessionPrincipalProvider,
            IFederatedApiSettingsRepository federatedApiSettingsRepository,
            Master.Security.ISettingVisibilityController settingVisibilityController)
        {
            BaseSettings = baseSettings;
            UserSettingsRepository = userSettingRepository;
            Settings = settings;
            SettingsAuthoriser = settingsAuthoriser;
            SessionContext = sessionContext;
            SessionPrincipalProvider = sessionPrincipalProvider;
            FederatedApiSettingsRepository = federatedApiSettingsRepository;
            SettingVisibilityController = settingVisibilityController;
        }

        private static NLog.ILogger Logger { get; } = NLogger.GetCurrentClassLogger();

        private IBaseSettingContext BaseSettings { get; }
        private IUserSettingRepository UserSettingsRepository { get; }
        private ISettingContext Settings { get; }
        private Master.Authorisers.ISettingsAuthoriser SettingsAuthoriser { get; }
        private ISessionContext SessionContext { get; }
        private ISessionPrincipalProvider SessionPrincipalProvider { get; }
        private IFederatedApiSettingsRepository FederatedApiSettingsRepository { get; }
        private Master.Security.ISettingVisibilityController SettingVisibilityController { get; }

        [HttpGet]
        [Route("user/database/{databaseId:int}")]
        public IEnumerable<Models.API.ApiUserSetting> GetCurrentUserDatabaseSettings(int databaseId)
        {
            // All of the user's settings are fetched, then reduced to those whose DatabaseID
            // equals the route value.
            return ApiUserSettingMapper.MapToApiUserSetting(UserSettingsRepository
                .GetAllSettingsForUser(AdministrableUserId.FromBypassAuth(AppContext.Master.User.ID))
                .Where(userSetting => userSetting.DatabaseID == databaseId));
        }

        [HttpDelete]
        [Route("user/setting/{settingId:int}")]
        public void DeleteCurrentUserSetting(int settingId)
        {
            // Logging happens only when a non-empty name comes back, and it records the deletion
            // as a change to the empty string.
            var settingName = Settings.DeleteUserManagedSettingForCurrentUser(settingId);
            if(!string.IsNullOrEmpty(settingName))
                LogSettingChange(settingName, string.Empty);
        }

        [HttpPut]
        [Route("user/setting")]
        public void CreateOrUpdateCurrentUserSetting(Models.API.ApiUserSetting setting)
        {
            var mappedSetting = ApiUserSettingMapper.MapToSetting(setting);
            // Uses the session principal's text when one is found, otherwise AppContext.Username.
            mappedSetting.ChangedBy = SessionPrincipalProvider.FindSessionPrincipal()?.ToString() ?? AppContext.Username;
            Settings.CreateOrUpdateUserManagedDatabaseSetting(mappedSetting);
            // Logs the name and value from the request body, not from mappedSetting.
            LogSettingChange(setting.Name, setting.Value);
        }

        [HttpPut]
        [Route("{id}")]
        public Setting UpdateSetting(int id, Setting setting)
        {
            // Authorisation is checked before the route id is applied or anything is written.
            SettingsAuthoriser.AuthoriseWriteGlobal();
            setting.ID = id;
            // updatedSetting is the same object as setting, so the ChangedBy set on it is what
            // Update receives.
            var updatedSetting = setting;
            updatedSetting.ChangedBy = SessionPrincipalProvider.FindSessionPrincipal()?.ToString() ?? AppContext.Username;
            Settings.Update(setting);
            // Returns a fresh read rather than the posted object, so the response reflects stored
            // values.
            return Settings.GetByID(setting.ID);
        }

        [HttpGet]
        [Route("user/setting")]
        public IEnumerable<Models.API.ApiUserSetting> GetCurrentUserSettings()
        {
            var settings = UserSettingsRepository.GetAllSettingsForUser(AdministrableUserId.FromBypassAuth(AppContext.Master.User.ID));
            return ApiUserSettingMapper.MapToApiUserSetting(settings);
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<Setting> GetSettings([FromUri] PageRequest pageRequest)
        {
            // PageRequest binds from the query string; TotalCount goes to AddEnumerableHeaders,
            // and only Results form the body.
            var result = Settings.GetAllForAdministration(pageRequest);
            AddEnumerableHeaders(result.TotalCount);
            return result.Results;
        }

        [HttpDelete]
        [Route("{id}")]
        public void Delete(int id)
        {
            SettingsAuthoriser.AuthoriseWriteGlobal();
            // The stamp is saved with Update before Delete, so the row names the deleting user at
            // the moment it is removed.
            UpdateChangedByBeforeDeletion(id);
            Settings.Delete(id);
        }

        [HttpDelete]
        [Route("")]
        public void BulkDelete([FromUri] List<int> ids)
        {
            SettingsAuthoriser.AuthoriseWriteGlobal();
            // Each id costs one read and one update before a single bulk Delete; an empty list
            // stamps nothing.
            foreach (var id in ids) UpdateChangedByBeforeDeletion(id);
            Settings.Delete(ids);
        }

        [HttpPost]
        [DorlavexApiAntiForgery]
        [Route("")]
        public Setting CreateSetting(Setting setting)
        {
            SettingsAuthoriser.AuthoriseWriteGlobal();
            var newSetting = setting;
            newSetting.ChangedBy = SessionPrincipalProvider.FindSessionPrincipal()?.ToString() ?? AppContext.Username;
            Settings.Create(setting);
            return Settings.GetByID(setting.ID);
        }

        [HttpPost]
        [DorlavexApiAntiForgery]
        [Route("set-multiple")]
        public void SetSettings([FromBody]IEnumerable<Setting> settings)
        {
            SettingsAuthoriser.AuthoriseWriteGlobal();
            // Computed once, so every setting in the batch gets the same ChangedBy.
            string changedBy = SessionPrincipalProvider.FindSessionPrincipal()?.ToString() ?? AppContext.Username;

            foreach (Setting setting in settings)
            {
                setting.ChangedBy = changedBy;
                BaseSettings.SetGlobalValue(setting.Name, setting.Value, setting.IsEncrypted);
            }
        }

        [HttpGet]
        [Route("query")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, null, null, null)]
        [SwaggerProduces(new[] { "application/json" })]
        public IEnumerable<Setting> GetSettingsByNames([FromUri]IEnumerable<string> names)
        {
            // Every requested name must be in AllowedNames, otherwise the request fails with 403
            // and a localised message. An empty names list passes, because All is true on an empty
            // sequence.
            if(!names.All(n => SettingVisibilityController.AllowedNames.Contains(n)))
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent(Language.YouAreNotAllowedToAccessAllOfTheseSettings)
                });
            return Settings.GetGlobal(names);
        }

        [HttpGet]
        [Route("federated-api")]
        public FederatedApi GetFederatedApiSettings()
        {
            var url = FederatedApiSettingsRepository.FederatedApiUrl;
            return new FederatedApi(url);
        }

        /// <summary>
        /// A positional record whose single property carries the federated API URL.
        /// </summary>
        public record FederatedApi(string url);
        
        private void LogSettingChange(string settingName, string settingValue)
        {
            // A request without a User-Agent header is parsed as an empty string rather than
            // skipped.
            var userAgentString = Request.Headers.UserAgent?.ToString() ?? "";
            var uaParser = Parser.GetDefault();
            var uaClientInfo = uaParser.Parse(userAgentString);
            DorlavexLogger.LogUserSettingChange(AppContext, settingName, settingValue, uaClientInfo);
        }

        /// <summary>
        /// Loads the stored setting and writes it back with only ChangedBy changed, so callers run
        /// this before the setting is deleted.
        /// </summary>
        private void UpdateChangedByBeforeDeletion(int id)
        {
            var setting = Settings.GetByID(id);
            setting.ChangedBy = SessionPrincipalProvider.FindSessionPrincipal()?.ToString() ?? AppContext.Username;
            Settings.Update(setting);
        }

        [HttpGet]
        [Route("sso_TestEndpoint")]
        public IEnumerable<Setting> GetSsoSettings()
        {
            // Returns the SSO settings unpaged, without the enumerable headers that GetSettings
            // adds.
            return Settings.GetSsoSettings();
        }
    }
}
