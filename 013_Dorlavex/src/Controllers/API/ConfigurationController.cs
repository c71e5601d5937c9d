/*
 * Serves small configuration and health endpoints: licence limits with their usage, the running
 * assembly versions, and a ping that reports whether the current subdomain is locked. Licence
 * figures come from the injected licence settings context and the subdomain comes from the
 * injected provider. The version and ping routes carry AllowAnonymous and OverrideAuthentication,
 * so they answer without a signed-in session.
 */
using System;
using System.Reflection;
using System.Web.Configuration;
using System.Web.Http;
using Dorlavex.Branding;
using Dorlavex.Constants;
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Models.Master;
using Shared;
using Shared.App.Session;
using Shared.Exceptions;
using Dorlavex.Master.Contexts;
using Dorlavex.Rebates.API;
using Dorlavex.SyncApi.Shared;
using System.Diagnostics;
using Shared.Extensions;

namespace Dorlavex.Controllers.API
{
    public class ConfigurationController : BaseApiController
    {
        public ConfigurationController(ILicenceSettingContext licenceSettingContext, ISubdomainProvider subdomainProvider)
        {
            LicenceSettings = licenceSettingContext;
            SubdomainProvider = subdomainProvider;
        }

        private ILicenceSettingContext LicenceSettings { get; }
        private ISubdomainProvider SubdomainProvider { get; }

        [Route("~/api/licence")]
        [HttpGet]
        public object GetLicenceCountsAndUsage()
        {
            // Each licence kind (full, viewer, CRM, rebates) appears as a pair: a configured limit
            // property next to a usage count from its own Get…Count call.
            return new
            {
                LicenceCount = LicenceSettings.Licence_Count,
                UsedFullLicenceCount = LicenceSettings.GetUsedFullLicencesCount(),
                ViewerLicenceCount = LicenceSettings.Licence_Viewer_Count,
                UsedViewerLicenceCount = LicenceSettings.GetUsedViewerLicencesCount(),
                CRMLicenceCount = LicenceSettings.Licence_CRM_Count,
                UsedCRMLicenceCount = LicenceSettings.GetUsedCRMLicencesCount(),
                RebatesLicenceCount = LicenceSettings.Licence_Rebates_Count,
                UsedRebatesLicenceCount = LicenceSettings.GetUsedRebatesLicencesCount()
            };
        }

        [AllowAnonymous, OverrideAuthentication]
        [HttpGet]
        [Route("~/version")]
        public IHttpActionResult GetVersion()
        {
            var appName = Assembly.GetExecutingAssembly()?.GetName().Version.ToString();
            return Ok(appName);
        }
        
        [AllowAnonymous, OverrideAuthentication]
        [HttpGet]
        [Route("~/versions")]
        public object GetVersions()
        {
            // The rebates backend version is read from the file of the assembly that defines
            // ContainerBuilderRebatesApiExtensions, not from this assembly.
            FileVersionInfo rebatesVersion = FileVersionInfo.GetVersionInfo(Assembly.GetAssembly(typeof(ContainerBuilderRebatesApiExtensions)).Location);

            return Ok(new
            {
                KFrontendVersion = Assembly.GetExecutingAssembly()?.GetName().Version.ToString(),
                FSFrontendVersion = ExternalFrontendPages.FSAppPage(null)?.MajorVersion,
                RebatesFrontendVersion = ExternalFrontendPages.RebatesAppPage(null)?.MajorVersion,
                RebatesBackendVersion = string.Format("{0}.{1}.{2}", rebatesVersion.FileMajorPart, rebatesVersion.FileMinorPart, rebatesVersion.FileBuildPart)
            });
        }

        [AllowAnonymous, OverrideAuthentication]
        [HttpGet]
        [Route("~/ping")]
        public IHttpActionResult Pong()
        {
            // A locked subdomain gets the upgrading payload and any other subdomain gets the ok
            // payload; both come back with status 200.
            if (Cloudy.IsLockedCloudOrg(SubdomainProvider.Subdomain))
            {
                return Ok(PingResponse.Upgrading());
            }

            return Ok(PingResponse.Ok());
        }

        [HttpPost]
        [Route("~/raise-event/{eventClass}")]
        public void RaiseEvent(string eventClass)
        {
            // Throws on every call whatever the event class is, so this route never raises an
            // event.
            throw new NotAuthenticatedException();
        }
    }
}
