/*
 * Exposes HTTP endpoints for the runs of a connector: listing them per connector or per version,
 * reading a single or current run, downloading a run's job message as a text file, cancelling a
 * run and deleting runs. Every action calls AuthoriseAdminPermission from the
 * ConnectorApiController base before it touches data. Reads and deletes go through the run
 * context. The version context is passed into DorlavexConnectRunDto.FromModel so each run can be
 * described with its version. Missing records surface either as a NotFoundException or through the
 * contexts' OrThrow lookups.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Controllers.API.DorlavexConnect;
using Dorlavex.Jobs.DorlavexConnects;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.Swagger;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;

namespace Dorlavex.Controllers.API.Connectors
{
    /// <summary>
    /// Controller for managing Connector Runs.
    /// </summary>
    [RoutePrefix("api/dorlavex-connects")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    [SwaggerResponse(HttpStatusCode.Unauthorized, UNAUTHORISED_MESSAGE)]
    public class DorlavexConnectRunsController : ConnectorApiController
    {
        /// <summary>
        /// These texts appear only in the Swagger response attributes; no exception thrown in this
        /// class uses them.
        /// </summary>
        private const string UNAUTHORISED_MESSAGE = "You are not authorised to view this Connector run.";
        private const string NOT_FOUND_MESSAGE = "The Connector run could not be found";
        private const string CONNECTOR_NOT_FOUND_MESSAGE = "The Connector could not be found";
        private const string CONNECTOR_VERSION_NOT_FOUND_MESSAGE = "The Connector version could not be found";
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dorlavexConnectRunContext"></param>
        /// <param name="dorlavexConnectVersionContext"></param>
        /// <param name="authorisationRequestor"></param>
        /// <param name="dorlavexConnectService"></param>
        /// <param name="connectorPermissions"></param>
        public DorlavexConnectRunsController(
            IDorlavexConnectRunContext dorlavexConnectRunContext,
            IDorlavexConnectVersionContext dorlavexConnectVersionContext,
            IAuthorisationRequestor authorisationRequestor,
            IDorlavexConnectService dorlavexConnectService,
            IDorlavexConnectContext dorlavexConnectContext,
            IConnectorPermissions connectorPermissions
            ) : base(connectorPermissions, authorisationRequestor)
        {
            // The four contexts and the service are kept in get-only properties assigned once
            // here, while the permissions and requestor go to the base class that performs the
            // authorisation checks.
            DorlavexConnectRunContext = dorlavexConnectRunContext;
            DorlavexConnectVersionContext = dorlavexConnectVersionContext;
            DorlavexConnectService = dorlavexConnectService;
            DorlavexConnectContext = dorlavexConnectContext;
        }

        private IDorlavexConnectContext DorlavexConnectContext { get; }
        private IDorlavexConnectRunContext DorlavexConnectRunContext { get; }
        private IDorlavexConnectVersionContext DorlavexConnectVersionContext { get; }
        private IDorlavexConnectService DorlavexConnectService { get; }

        /// <summary>
        /// Gets all runs for a Connector.
        /// </summary>
        [HttpGet]
        [Route("{dorlavexConnectID}/runs")]
        [Description("Fetch a list of all runs for a particular Connector.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "A list of all runs for a specific Connector have been fetched.", typeof(IEnumerable<DorlavexConnectRunDto>))]
        [SwaggerResponse(HttpStatusCode.NotFound, CONNECTOR_NOT_FOUND_MESSAGE)]
        public IEnumerable<DorlavexConnectRunDto> GetAllForDorlavexConnect(int dorlavexConnectID, [FromUri]PageRequest request)
        {
            // The permission check comes before the query, so an unauthorised caller never reaches
            // the run context.
            AuthoriseAdminPermission();
            var runs = DorlavexConnectRunContext.GetAllForDorlavexConnect(dorlavexConnectID, request);
            // Select is deferred, so FromModel, and any version lookup it makes through the
            // version context, runs per run only when the result is enumerated during
            // serialisation.
            return runs.Select((run) =>
            {
                return DorlavexConnectRunDto.FromModel(run, DorlavexConnectVersionContext);
            });
        }

        /// <summary>
        /// Gets all run info for a Connector.
        /// </summary>
        [HttpGet]
        [Route("{dorlavexConnectID}/all-run-info")]
        [Description("Fetch a list of all run info for a particular Connector.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "A list of all run info for a specific Connector have been fetched.", typeof(IEnumerable<DorlavexConnectRunInfoDto>))]
        [SwaggerResponse(HttpStatusCode.NotFound, CONNECTOR_NOT_FOUND_MESSAGE)]
        public IEnumerable<DorlavexConnectRunInfoDto> GetAllRunInfoForDorlavexConnect(int dorlavexConnectID, [FromUri]PageRequest request)
        {
            AuthoriseAdminPermission();
            var runs = DorlavexConnectRunContext.GetAllRunInfoForDorlavexConnect(dorlavexConnectID, request);
            // Run info needs no version context, so FromModel is passed directly as a method
            // group.
            return runs.Select(DorlavexConnectRunInfoDto.FromModel);
        }

        /// <summary>
        /// Gets the current run info for a Dorlavex Connect.
        /// </summary>
        [HttpGet]
        [Route("{dorlavexConnectID}/runs/current")]
        [Description("Fetch the current run information for a particular Dorlavex Connect.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "The current run information for the Dorlavex Connect have been fetched.", typeof(DorlavexConnectRunInfoDto))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        public DorlavexConnectRunInfoDto GetCurrentRunInfoForDorlavexConnect(int dorlavexConnectID)
        {
            AuthoriseAdminPermission();
            // Map converts only when the Maybe holds a run, so an absent current run stays empty
            // and becomes the NotFoundException below.
            var run = DorlavexConnectRunContext.GetCurrentRunInfoForDorlavexConnect(dorlavexConnectID).Map(DorlavexConnectRunInfoDto.FromModel);
            if (!run.HasValue)
            {
                throw new NotFoundException(typeof(DorlavexConnectRunInfo));
            }
            return run.Value;
        }

        /// <summary>
        /// Get information for a specific Connector run
        /// </summary>
        [HttpGet]
        [Route("runs/{runId}")]
        [Description("Fetch information for a single Connector run.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "Information for a single Connector run has been fetched.", typeof(DorlavexConnectRunDto))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        public DorlavexConnectRunInfoDto GetSingleRunInfo(int runId)
        {
            AuthoriseAdminPermission();
            // GetRunInfoByIDOrThrow handles an unknown ID itself, so no HasValue check is needed
            // here, unlike the current-run action above.
            return DorlavexConnectRunInfoDto.FromModel(DorlavexConnectRunContext.GetRunInfoByIDOrThrow(runId));
        }

        /// <summary>
        /// Gets the job message for a specific run. In the event the job message is not found, http status 404 will be returned.
        /// </summary>
        [HttpGet]
        [Route("runs/{runId}/run-job-message")]
        [Description("Fetch a list of all runs for a particular Connector.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "Job message for a specific run has been fetched.", typeof(HttpResponseMessage))]
        [SwaggerResponse(HttpStatusCode.NotFound, CONNECTOR_NOT_FOUND_MESSAGE)]
        public HttpResponseMessage GetJobMessageForDorlavexConnectRun(int runId)
        {
            AuthoriseAdminPermission();
            // Walks run to version to connector, each lookup throwing on a missing record, because
            // only the connector holds the name used in the download filename.
            var run = DorlavexConnectRunContext.GetByIDOrThrow(runId);
            var version = DorlavexConnectVersionContext.GetByIDOrThrow(run.DorlavexConnectVersionID);
            var connect = DorlavexConnectContext.GetByIdOrThrow(version.DorlavexConnectID);
            var username = connect.Name;
            var message = run.JobMessage;
            var dateRan = run.JobFinished;
            var result = new HttpResponseMessage();
            // A null message yields a bare 404 response with no body instead of an exception. An
            // empty string is not null, so it still produces a 200 with an empty file.
            if (message == null)
            {
                result.StatusCode = HttpStatusCode.NotFound;
                return result;
            }

            // The name is the connector name, a hyphen, then JobFinished as 14 digits (four-digit
            // year, then two each for month, day, 24-hour hour, minute and second), with ".txt"
            // appended below.
            var filename = $"{username}-{dateRan:yyyyMMddHHmmss}";

            result.StatusCode = HttpStatusCode.OK;
            result.Content = new StringContent(message);
            // The attachment disposition makes browsers save the message as a file rather than
            // display it, and the content type marks it as plain text.
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = filename + ".txt"
            };

            result.Content.Headers.ContentType = new MediaTypeHeaderValue("text/plain");

            return result;
        }

        /// <summary>
        /// Cancels a Dorlavex Connect run.
        /// </summary>
        [HttpPost]
        [Route("runs/{runId}/cancel")]
        [Description("Cancel a Connector run.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "The Connector run has been cancelled.")]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        public DorlavexConnectRunDto Cancel(int runId)
        {
            AuthoriseAdminPermission();
            // The service's Cancel is handed to the run context as a delegate, so the context
            // decides when and for which run it is invoked.
            DorlavexConnectRunContext.Cancel(runId, DorlavexConnectService.Cancel);

            // The run is read again after cancelling so the returned DTO reflects the state the
            // cancellation left behind, not the state before it.
            var run = DorlavexConnectRunContext.GetByIDOrThrow(runId);
            return DorlavexConnectRunDto.FromModel(run, DorlavexConnectVersionContext);
        }

        /// <summary>
        /// Gets all runs for a version of a Connector.
        /// </summary>
        [HttpGet]
        [Route("{dorlavexConnectID}/versions/{version}/runs")]
        [Description("Fetch all runs for a particular Connector version.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "All runs for a particular Connector version have been fetched.")]
        [SwaggerResponse(HttpStatusCode.NotFound, CONNECTOR_VERSION_NOT_FOUND_MESSAGE)]
        public IEnumerable<DorlavexConnectRunDto> GetAllForVersion(int dorlavexConnectID, int version, [FromUri]PageRequest request)
        {
            AuthoriseAdminPermission();
            // Runs are filtered by both the connector ID and the version value from the route, and
            // paged by the request.
            var runs = DorlavexConnectRunContext.GetAllForVersion(dorlavexConnectID, version, request);
            return runs.Select((run) =>
            {
                return DorlavexConnectRunDto.FromModel(run, DorlavexConnectVersionContext);
            });
        }

        /// <summary>
        /// Deletes all runs for a specified Connector.
        /// </summary>
        [HttpDelete]
        [Route("{dorlavexConnectID}/runs")]
        [Description("Delete all runs for a specific Connector.")]
        [SwaggerResponse(HttpStatusCode.OK, "All runs have been deleted for a specific Connector.")]
        [SwaggerResponse(HttpStatusCode.NotFound, CONNECTOR_NOT_FOUND_MESSAGE)]
        public void PurgeAllForDorlavexConnect(int dorlavexConnectID)
        {
            AuthoriseAdminPermission();
            // The action returns void, so the caller gets no list of what was removed.
            DorlavexConnectRunContext.DeleteAllForDorlavexConnect(dorlavexConnectID);
        }

        /// <summary>
        /// Deletes all runs for a specified version of Connector.
        /// </summary>
        [HttpDelete]
        [Route("{dorlavexConnectID}/versions/{version}/runs")]
        [Description("Delete all runs for a specific Connector version.")]
        [SwaggerResponse(HttpStatusCode.OK, "All runs have been deleted for a specific version of Connector.")]
        [SwaggerResponse(HttpStatusCode.NotFound, CONNECTOR_VERSION_NOT_FOUND_MESSAGE)]
        public void PurgeAllForVersion(int dorlavexConnectID, int version)
        {
            AuthoriseAdminPermission();
            // Only the runs matching both the connector ID and the version are removed.
            DorlavexConnectRunContext.DeleteAllForVersion(dorlavexConnectID, version);
        }
    }
}
