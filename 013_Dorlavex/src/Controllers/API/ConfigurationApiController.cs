/*
 * Serves a single GET at api/admin/configuration that returns the global configuration settings.
 * The settings authoriser is asked to allow a global read first. A
 * ConfigurationSettingsObjectBuilder is then assembled from the system setting repository, a newly
 * created SAML service provider and the licence context. The builder produces the result using two
 * flags taken at call time: whether the caller is a super user and whether CRM is enabled. All
 * dependencies are injected and held in get-only properties.
 */
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Swagger;
using Dorlavex.SharedModels;
using Shared.Web.Security.SSO.SAML;
using Swashbuckle.Swagger.Annotations;
using System.Net;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/admin/configuration")]
    [SwaggerResponse(HttpStatusCode.Unauthorized)]
    public class ConfigurationApiController : BaseApiController
    {
        private ISystemSettingRepository SystemSettingRepository { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private ILicenceSettingContext LicenceSettingContext { get; }
        private ISettingsAuthoriser SettingsAuthoriser { get; }
        private ISamlServiceProviderFactory SamlServiceProviderFactory { get; }

        public ConfigurationApiController(
            ISystemSettingRepository systemSettingRepository,
            IAuthorisationRequestor authorisationRequestor,
            ILicenceSettingContext licenceSettingContext,
            ISettingsAuthoriser settingsAuthoriser,
            ISamlServiceProviderFactory samlServiceProviderFactory)
        {
            SystemSettingRepository = systemSettingRepository;
            AuthorisationRequestor = authorisationRequestor;
            LicenceSettingContext = licenceSettingContext;
            SettingsAuthoriser = settingsAuthoriser;
            SamlServiceProviderFactory = samlServiceProviderFactory;
        }

        [HttpGet]
        [Route("")]
        [DorlavexExceptionFilter]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        public ConfigurationGetSettings GetConfiguration()
        {
            // Called before anything is built, so that the authoriser can reject the request
            // before any setting is read.
            SettingsAuthoriser.AuthoriseReadGlobal(null);

            var builder = new ConfigurationSettingsObjectBuilder(
                SystemSettingRepository,
                SamlServiceProviderFactory.Create(),
                LicenceSettingContext);

            // The output depends on per-call flags, so a super user and another user can receive
            // different settings from the same system.
            var result = builder.Build(
                AuthorisationRequestor.IsSuperUser(),
                LicenceSettingContext.IsCRMEnabled);

            return result;
        }
    }
}
