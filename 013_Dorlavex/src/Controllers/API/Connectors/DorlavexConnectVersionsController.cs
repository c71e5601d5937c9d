namespace Dorlavex.Controllers.API.Connectors
{
    using Dorlavex.Controllers.API.DorlavexConnect;
    using Dorlavex.Identity;
    using Dorlavex.Json;
    using Dorlavex.Jobs.DorlavexConnects;
    using Dorlavex.Master.Connectors.Configuration;
    using Dorlavex.Master.Connectors.Permissions;
    using Dorlavex.Master.Contexts;
    using Dorlavex.Master.Models;
    using Dorlavex.Models.Swagger;
    using Shared.Exceptions;
    using Shared.Helpers;
    using SharedModels;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Net.Http.Formatting;
    using System.Web.Http;
    using System.Web.Http.Controllers;
    using Swashbuckle.Swagger.Annotations;

    /// <summary>
    /// Provides API access to query/manipulate Dorlavex Connect versions.
    /// <para>Can be documented as "Connector versions"</para>
    /// <para>Connector paths and nouns can use "Dorlavex Connect" interchangeably.</para>
    /// </summary>
    [RoutePrefix("api/dorlavex-connects"), SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    [SwaggerResponse(HttpStatusCode.Unauthorized, UNAUTHORISED_MESSAGE)]
    public class DorlavexConnectVersionsController : ConnectorApiController
    {
        private const string UNAUTHORISED_MESSAGE = "You are not authorised to view this Connector version.";
        private const string NOT_FOUND_MESSAGE = "The Connector version could not be found.";
        private const string CONNECTOR_NOT_FOUND_MESSAGE = "The Connector could not be found.";
        private const string BAD_REQUEST_MESSAGE = "The data you have sent was not valid. Please check the API documentation.";

        private IDorlavexConnectVersionContext DorlavexConnectVersionContext { get; }
        private IDorlavexConnectRunContext DorlavexConnectRunContext { get; }
        private IDorlavexConnectContext DorlavexConnectContext { get; }
        private IDorlavexConnectService DorlavexConnectService { get; }
        private Master.Connectors.IConnectorService ConnectorService { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        /// <summary>
        /// Creates an instance of DorlavexConnectVersionsController.
        /// </summary>
        public DorlavexConnectVersionsController(
            IDorlavexConnectContext dorlavexConnectContext,
            IDorlavexConnectVersionContext dorlavexConnectVersionContext,
            IAuthorisationRequestor authorisationRequestor,
            IDorlavexConnectRunContext dorlavexConnectRunContext,
            IDorlavexConnectService dorlavexConnectService,
            Master.Connectors.IConnectorService connectorService,
            IGlobalIdentifierLookup globalIdentifierLookup,
            IConnectorPermissions connectorPermissions
        )
            : base(connectorPermissions, authorisationRequestor)
        {
            DorlavexConnectContext = dorlavexConnectContext;
            DorlavexConnectVersionContext = dorlavexConnectVersionContext;
            DorlavexConnectRunContext = dorlavexConnectRunContext;
            DorlavexConnectService = dorlavexConnectService;
            ConnectorService = connectorService;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        /// <summary>
        /// Gets all versions for a specific Dorlavex Connect.
        /// </summary>
        /// <param name="dorlavexConnectID">The ID of the Dorlavex Connect to fetch versions for.</param>
        /// <param name="request">The (optional) pagination request. Defaults to returning all.</param>
        /// <returns>A list of all versions for a specific Dorlavex Connect.</returns>
        /// <response code="200">A list of all versions for a specific Connector have been fetched.</response>
        /// <response code="404">The Connector could not be found.</response>
        [HttpGet, Route("{dorlavexConnectID}/versions"), SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "A list of all versions for a specific Connector have been fetched.", typeof(IEnumerable<ConnectorVersionHistoryResponseDto>))]
        [SwaggerResponse(HttpStatusCode.NotFound, CONNECTOR_NOT_FOUND_MESSAGE)]
        [Description("Fetch a list of all versions for a Connector.")]
        public IEnumerable<ConnectorVersionHistoryResponseDto> GetAllForDorlavexConnect(int dorlavexConnectID, [FromUri] PageRequest request)
        {
            AuthoriseAdminPermission();

            var versions = DorlavexConnectVersionContext.GetAllForDorlavexConnect(dorlavexConnectID, request);
            var history = versions.Select(model => model.ToHistoryDto());

            return history;
        }

        /// <summary>
        /// Gets the latest version for a specific Dorlavex Connect.
        /// </summary>
        /// <param name="dorlavexConnectID">The ID of the Dorlavex Connect to fetch the latest version for.</param>
        /// <returns>The latest version for a specific Dorlavex Connect.</returns>
        /// <response code="200">The latest version for a specific Connector has been fetched.</response>
        /// <response code="404">The Connector version could not be found.</response>
        [HttpGet, Route("{dorlavexConnectID}/versions/latest"), SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The latest version for a specific Connector has been fetched.", typeof(DorlavexConnectVersionDto))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        [Description("Fetch the latest version for a specific Connector.")]
        public DorlavexConnectVersionDto GetLatestForDorlavexConnect(int dorlavexConnectID)
        {
            AuthoriseAdminPermission();

            var model = DorlavexConnectVersionContext.GetLatestForDorlavexConnectOrThrow(dorlavexConnectID);
            if (model == null) throw new NotFoundException(typeof(DorlavexConnectVersion), "latest");

            return DorlavexConnectVersionDto.FromModel(model);
        }

        /// <summary>
        /// Gets a single Dorlavex Connect version.
        /// </summary>
        /// <param name="dorlavexConnectID">The ID of the Dorlavex Connect to fetch the version for.</param>
        /// <param name="version">The version of the Dorlavex Connect to fetch.</param>
        /// <returns>A single Dorlavex Connect version.</returns>
        /// <response code="200">The specific version has been fetched.</response>
        /// <response code="404">The Connector version could not be found.</response>
        [HttpGet, Route("{dorlavexConnectID}/versions/{version}"), SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The specific version has been fetched.", typeof(DorlavexConnectVersionDto))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        [Description("Fetch a specific Connector Version.")]
        public DorlavexConnectVersionDto GetSingleForDorlavexConnect(int dorlavexConnectID, int version)
        {
            AuthoriseAdminPermission();

            var model = DorlavexConnectVersionContext.GetByVersionOrThrow(dorlavexConnectID, version);

            return DorlavexConnectVersionDto.FromModel(model);
        }

        /// <summary>
        /// Revert to a specific Dorlavex Connect version.
        /// </summary>
        /// <param name="dorlavexConnectID">The ID of the Dorlavex Connect to fetch the version for.</param>
        /// <param name="version">The version of the Dorlavex Connect to revert to.</param>
        /// <returns>A single Dorlavex Connect version (The latest version).</returns>
        /// <response code="200">The Connector version has been reverted to.</response>
        /// <response code="404">The Connector version could not be found.</response>
        [HttpPut, Route("{dorlavexConnectID}/versions/{version}/revert"), SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The Connector version has been reverted to.", typeof(DorlavexConnectVersionDto))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        [Description("Revert to a specific Connector Version. Returns the new latest version.")]
        public DorlavexConnectVersionDto RevertToVersion(int dorlavexConnectID, int version)
        {
            AuthoriseAdminPermission();

            DorlavexConnectVersionContext.Revert(dorlavexConnectID, version);

            return DorlavexConnectVersionDto.FromModel(DorlavexConnectVersionContext.GetLatestForDorlavexConnectOrThrow(dorlavexConnectID));
        }

        /// <summary>
        /// Run a version of the Dorlavex Connect.
        /// </summary>
        /// <param name="dorlavexConnectID">The ID of the Dorlavex Connect to fetch the version for.</param>
        /// <param name="version">The version of the Dorlavex Connect to run.</param>
        /// <param name="runWithDebug">Is the connect being run in debug mode.</param>
        /// <returns>A single Dorlavex Connect.</returns>
        /// <response code="202">The Connector is running.</response>
        /// <response code="404">The Connector version could not be found.</response>
        [HttpPost, Route("{dorlavexConnectID}/versions/{version}/run"), SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.Accepted, "The Connector is running.", typeof(DorlavexConnectRunDto))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        [Description("Runs a specific version of the Connector.")]
        public DorlavexConnectRunDto RunSpecificVersion(int dorlavexConnectID, int version, bool runWithDebug = false)
        {
            AuthoriseRunPermission();

            var run = new DorlavexConnectRun
            {
                DorlavexConnectVersionID = DorlavexConnectVersionContext.GetByVersionOrThrow(dorlavexConnectID, version).ID,
            };

            DorlavexConnectRunContext.Create(run);

            using (var appContext = Dorlavex.AppContext.GetOrCreateFromCurrentHttpContext())
                DorlavexConnectService.EnqueueManual(dorlavexConnectID, version, appContext.Subdomain, runWithDebug);

            return DorlavexConnectRunDto.FromModel(run, DorlavexConnectVersionContext);
        }

        /// <summary>
        /// Runs the latest version of a specific Dorlavex Connect.
        /// </summary>
        /// <param name="dorlavexConnectID">The ID of the Dorlavex Connect to run the latest version for.</param>
        /// <param name="runWithDebug">Is the connect being run in debug mode.</param>
        /// <returns>A single Dorlavex Connect.</returns>
        /// <response code="202">The latest Connector is running.</response>
        /// <response code="404">The Connector version could not be found.</response>
        [HttpPost, Route("{dorlavexConnectID}/versions/latest/run"), SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.Accepted, "The latest Connector is running.", typeof(DorlavexConnectDto))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        [Description("Runs the latest version of the Connector.")]
        public DorlavexConnectRunDto RunLatestVersion(int dorlavexConnectID, bool runWithDebug = false)
        {
            var version = DorlavexConnectVersionContext.GetLatestForDorlavexConnectOrThrow(dorlavexConnectID).Version;

            return RunSpecificVersion(dorlavexConnectID, version, runWithDebug);
        }

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            var jsonFormatter = controllerContext.Configuration.Formatters.JsonFormatter;
            jsonFormatter.SerializerSettings = GlobalIdentifierConverter.AsSerializerSettings(GlobalIdentifierLookup, StandardJsonSerializerSettings.Settings);

            base.Initialize(controllerContext);
        }
    }
}
