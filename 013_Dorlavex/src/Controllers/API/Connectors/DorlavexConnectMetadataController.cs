/*
 * Serves internal, Swagger-documented endpoints under api/dorlavex-connects/metadata. They read
 * connector bundles, channels and a channel's branches, and read or update the allow list of
 * private resources. Each action first calls a guard from ConnectorApiController, then calls the
 * metadata context and maps each model to a DTO through its FromModel method. Bundle, channel and
 * branch reads need connector admin permission. Both private-action endpoints need the caller to
 * be a super user.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Web.Http;
using Dorlavex.Branding;
using Dorlavex.Controllers.API.DorlavexConnect;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Swagger;
using Dorlavex.SharedModels;
using Swashbuckle.Swagger.Annotations;

namespace Dorlavex.Controllers.API.Connectors
{
    /// <summary>
    /// The Internal version attribute places these endpoints in the internal Swagger document set.
    /// </summary>
    [RoutePrefix("api/dorlavex-connects/metadata")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    public class DorlavexConnectMetadataController : ConnectorApiController
    {
        private IDorlavexConnectMetadataContext DorlavexConnectMetadataContext { get; }

        public DorlavexConnectMetadataController(
            IDorlavexConnectMetadataContext dorlavexConnectMetadataContext,
            IAuthorisationRequestor authorisationRequestor, 
            IConnectorPermissions connectorPermissions) : base(connectorPermissions, authorisationRequestor)
        {
            // The context is injected, and the two authorisation services go on to the base class
            // for the guards.
            DorlavexConnectMetadataContext = dorlavexConnectMetadataContext;
        }

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, "The bundles have been fetched.",
            typeof(IEnumerable<DorlavexConnectBundleDto>))]
        [Route("bundles")]
        [SwaggerProduces("application/json")]
        [Description("Fetch all the bundles.")]
        public IEnumerable<DorlavexConnectBundleDto> GetBundles()
        {
            // The guard runs before the context is called, so an unauthorised caller triggers no
            // lookup.
            AuthoriseAdminPermission();
            // Select is deferred, so each bundle is turned into a DTO only when the serialiser
            // enumerates the result.
            return DorlavexConnectMetadataContext
                .GetAllBundles(null)
                .Select(DorlavexConnectBundleDto.FromModel);
        }

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, "The channels have been fetched.",
            typeof(IEnumerable<DorlavexConnectChannelDto>))]
        [Route("channels")]
        [SwaggerProduces("application/json")]
        [Description("Fetch all the Connector channels.")]
        public IEnumerable<DorlavexConnectChannelDto> GetChannels()
        {
            AuthoriseAdminPermission();
            // Channels follow the same guard-then-map pattern as bundles.
            return DorlavexConnectMetadataContext
                .GetAllChannels(null)
                .Select(DorlavexConnectChannelDto.FromModel);
        }

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, "The branches for a specific channel have been fetched.",
            typeof(IEnumerable<DorlavexConnectBranchDto>))]
        [Route("channels/{channelName}/branches")]
        [SwaggerProduces("application/json")]
        [Description("Fetch all the branches for a specific Connector channel.")]
        public IEnumerable<DorlavexConnectBranchDto> GetBranches(string channelName)
        {
            AuthoriseAdminPermission();
            // The channelName route segment goes to the context unchanged, and only that channel's
            // branches are returned.
            return DorlavexConnectMetadataContext
                .GetAllBranches(channelName)
                .Select(DorlavexConnectBranchDto.FromModel);
        }
        
        [SwaggerResponse(HttpStatusCode.OK, "The private resource list has been returned.",
            typeof(IEnumerable<DorlavexConnectActionDto>))]
        [Description("Get all Private Bundles and Channels with an indication of whether they have been enabled.")]
        [Route("private-actions")]
        [HttpGet]
        [SwaggerProduces("application/json")]

        public IEnumerable<DorlavexConnectActionDto> GetAllPrivateActions()
        {
            // The private list is limited by the super-user check, not by connector admin
            // permission.
            AuthoriseDorlavexUser();
            // Each private resource is mapped to an action DTO; the Description attribute says
            // bundles and channels arrive together with their enabled state.
            return DorlavexConnectMetadataContext
                .GetAllPrivateResources()
                .Select(DorlavexConnectActionDto.FromModel);
        }

        [SwaggerResponse(HttpStatusCode.OK, "The enabled private resource list has been updated.")]
        [Description("Update the list of enabled private resources, includes both Bundles and Channels.")]
        [Route("private-actions")]
        [HttpPut]
        [SwaggerConsumes("application/json")]
        public void UpdateAllowedPrivateActions([FromBody]IEnumerable<string> actions)
        {
            AuthoriseDorlavexUser();
            // The posted names go unchanged to SetPrivateAllowList after the super-user check
            // passes.
            DorlavexConnectMetadataContext
                .SetPrivateAllowList(actions);
        }
    }
}
