/*
 * Exposes HTTP endpoints to create, update, clone and delete connectors, read and change their
 * schedules, and list them. Create and update go through the connector service, whose Result
 * outcome is turned into a 400 on failure. Schedules, cloning and deletion go through the connect
 * context. Listing uses the repository and then fills in, for each returned connector, which other
 * connectors name it as their schedule trigger. Listing needs only run permission and narrows
 * results to the caller's own connectors unless the caller can administer. All other actions
 * require admin permission.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Controllers.API.DorlavexConnect;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Connectors.Configuration;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.Swagger;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels;
using System.ComponentModel.DataAnnotations;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;
using Task = System.Threading.Tasks.Task;

namespace Dorlavex.Controllers.API.Connectors
{
    /// <summary>
    /// Controller for managing Connectors.
    /// </summary>
    [RoutePrefix("api/dorlavex-connects")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    [SwaggerResponse(HttpStatusCode.Unauthorized, UNAUTHORISED_MESSAGE)]
    public class DorlavexConnectsController : ConnectorApiController
    {
        /// <summary>
        /// These texts are used only by the Swagger attributes on this class.
        /// </summary>
        private const string UNAUTHORISED_MESSAGE = "You are not authorised to view this Connector.";
        private const string NOT_FOUND_MESSAGE = "The Connector could not be found.";
        private const string BAD_REQUEST_MESSAGE = "The data you have sent was not valid. Please check the API documentation.";

        private IDorlavexConnectContext DorlavexConnectContext { get; }
        private IConnectorService ConnectorService { get; }
        private IConnectorRepository ConnectorRepository { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dorlavexConnectContext"></param>
        /// <param name="authorisationRequestor"></param>
        /// <param name="connectorService"></param>
        /// <param name="connectorRepository"></param>
        /// <param name="connectorPermissions"></param>
        public DorlavexConnectsController(
            IDorlavexConnectContext dorlavexConnectContext,
            IAuthorisationRequestor authorisationRequestor,
            IConnectorService connectorService,
            IConnectorRepository connectorRepository,
            IConnectorPermissions connectorPermissions
            ) : base(connectorPermissions, authorisationRequestor)
        {
            // Dependencies are stored in get-only properties; ConnectorPermissions and
            // AuthorisationRequestor, used in GetAll, come from the base class.
            DorlavexConnectContext = dorlavexConnectContext;
            ConnectorService = connectorService;
            ConnectorRepository = connectorRepository;
        }

        /// <summary>
        /// Create a new Connector.
        /// </summary>
        [HttpPost]
        [Route("")]
        [Description("Create a new Connector.")]
        [SwaggerConsumes(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.Created, "The Connector was created.", typeof(ConnectorResponseDto))]
        [SwaggerResponse(HttpStatusCode.BadRequest, BAD_REQUEST_MESSAGE)]
        public ConnectorResponseDto Create([FromBody] ConnectorRequestDto dto)
        {
            AuthoriseAdminPermission();
            // Tap runs its action only for a successful Result, so the 201 status is set only when
            // the connector was actually added. The null check skips it when no response object
            // exists yet.
            var result = ConnectorService.AddConnector(dto).Tap(() =>
            {
                if (ActionContext?.Response != null)
                {
                    ActionContext.Response.StatusCode = HttpStatusCode.Created;
                }
            });
            // A failed Result is rethrown as a 400 carrying the service's error text.
            if (result.IsFailure)
            {
                throw new BadRequestException(result.Error);
            }
            return result.Value;
        }

        /// <summary>
        /// Update an existing Connector.
        /// </summary>
        [HttpPut]
        [Route("{connectorID}")]
        [Description("Update an existing Connector.")]
        [SwaggerConsumes(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "The Connector was updated.", typeof(ConnectorResponseDto))]
        [SwaggerResponse(HttpStatusCode.BadRequest, BAD_REQUEST_MESSAGE)]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        public ConnectorResponseDto Update(int connectorID, [FromBody] ConnectorRequestDto dto)
        {
            AuthoriseAdminPermission();
            // Any failure Result from the service, whatever its cause, is reported as a 400 with
            // its error text.
            var result = ConnectorService.UpdateConnector(connectorID, dto);
            if (result.IsFailure)
            {
                throw new BadRequestException(result.Error);
            }
            return result.Value;
        }

        /// <summary>
        /// Update the schedule for an existing Connector.
        /// </summary>
        [HttpPut]
        [Route("{dorlavexConnectID}/schedule")]
        [Description("Update the schedule for an existing Connector.")]
        [SwaggerConsumes(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "The Connector schedule was updated.", typeof(Schedule))]
        [SwaggerResponse(HttpStatusCode.BadRequest, BAD_REQUEST_MESSAGE)]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        public Schedule UpdateSchedule(int dorlavexConnectID, Schedule schedule)
        {
            AuthoriseAdminPermission();
            try
            {
                // Updates the stored schedule and the next run time in one context call.
                DorlavexConnectContext.UpdateScheduleAndNextRun(dorlavexConnectID, schedule);
            }
            catch (ValidationException e)
            {
                // Validation failures from the context become a 400, keeping the original
                // exception as the inner exception.
                throw new BadRequestException(e.Message, e);
            }
            // The schedule is read back from storage and parsed from its JSON, so the response
            // shows what was saved rather than echoing the request body.
            return Schedule.FromJson(DorlavexConnectContext.GetByIdOrThrow(dorlavexConnectID).Schedule);
        }

        /// <summary>
        /// Retrieve a connector's schedule
        /// </summary>
        [HttpGet]
        [Route("{dorlavexConnectID}/schedule")]
        [Description("Retrieve a connector's schedule.")]
        [SwaggerConsumes(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "Connector schedule returned.", typeof(Schedule))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        public Schedule GetSchedule(int dorlavexConnectID)
        {
            AuthoriseAdminPermission();
            return DorlavexConnectContext.GetSchedule(dorlavexConnectID);
        }

        /// <summary>
        /// Deletes multiple Connectors.
        /// </summary>
        [HttpDelete]
        [Route("")]
        [Description("Delete multiple Connectors based on their IDs.")]
        [SwaggerConsumes(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.NoContent, "The Connectors were deleted.")]
        [SwaggerResponse(HttpStatusCode.NotFound, "One or more Connectors could not be found. No Connectors have been deleted.")]
        public void DeleteMany([FromBody]IEnumerable<int> dorlavexConnectIDs)
        {
            AuthoriseAdminPermission();
            // A missing body binds as null; it is normalised to an empty sequence so the emptiness
            // check below covers both cases.
            dorlavexConnectIDs = dorlavexConnectIDs ?? Enumerable.Empty<int>();
            if (!dorlavexConnectIDs.Any())
            {
                // An empty ID list is rejected with a 400 before the context is called.
                throw new BadRequestException(Language.NoIDsPassedToController);
            }
            DorlavexConnectContext.Delete(dorlavexConnectIDs);
        }

        /// <summary>
        /// Get all Connectors
        /// </summary>
        [HttpGet]
        [Route("")]
        [Description("Fetch all the Connectors the authenticated user has access to.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.OK, "The Connectors have been returned.", typeof(IEnumerable<ConnectorSummaryDto>))]
        public IEnumerable<ConnectorSummaryDto> GetAll([FromUri]PageRequest request)
        {
            // Listing requires only run permission, unlike every other action here. Because the
            // method contains yield return, none of its body runs until the result is enumerated.
            AuthoriseRunPermission();
            IQueryable<ConnectorSummaryDto> queryable;
            // Administrators see every connector, while other users get only the connectors the
            // repository ties to their ID.
            if (ConnectorPermissions.CanAdminister)
            {
                queryable = ConnectorRepository.GetAll();
            }
            else
            {
                var userId = AuthorisationRequestor.ID;
                queryable = ConnectorRepository.GetAllForUser(userId);
            }
            // The count is taken from the whole query before paging, so X-Total-Count reports the
            // full number of matches rather than the size of this page.
            HttpContext.Current.Response.AddHeader("X-Total-Count", queryable.Count().ToString());

            // All connects are loaded once into memory so the trigger scan below does not query
            // again for each connector.
            var allConnectors = DorlavexConnectContext.GetAll().ToList();

            // Paging and ordering are applied to the query from the request, with "ID" passed as
            // the field name.
            var connectors = queryable.ApplyPageRequestSafely(request, "ID");
            foreach (var connector in connectors.AsEnumerable())
            {
                // TriggeredBy is rebuilt for every connector on the page by scanning every
                // connect's schedule. For example, if connects 7 and 9 both have Trigger 4,
                // connector 4 gets entries for 7 and 9.
                connector.TriggeredBy = new List<SimpleConnectorDto>();
                foreach (var candidate in allConnectors)
                {
                    // A schedule that parses to null gives a null trigger, which never equals a
                    // connector ID, so that connect is skipped.
                    var triggerID = Schedule.FromJson(candidate.Schedule)?.Trigger;
                    if (triggerID == connector.ID)
                    {
                        connector.TriggeredBy.Add(new SimpleConnectorDto(candidate.ID, candidate.Name));
                    }
                }
                // Each connector is yielded as soon as its TriggeredBy list is complete.
                yield return connector;
            }
        }

        /// <summary>
        /// Creates a copy of a Connector. 'Clone' will be prepended to the name.
        /// </summary>
        /// <param name="dorlavexConnectID"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("{dorlavexConnectID}/clone")]
        [Description("Clone the existing Connector. The name will have 'Clone' prepended to it.")]
        [SwaggerProduces(ApplicationConstants.CONTENT_TYPE_JSON)]
        [SwaggerResponse(HttpStatusCode.Created, "The Connector has been cloned.", typeof(DorlavexConnectDto))]
        [SwaggerResponse(HttpStatusCode.NotFound, NOT_FOUND_MESSAGE)]
        public DorlavexConnectDto Clone(int dorlavexConnectID)
        {
            AuthoriseAdminPermission();
            // The clone is created by the context and converted together with the full list of
            // connects, which FromModel receives as its second argument.
            var clonedConnect = DorlavexConnectDto.FromModel(DorlavexConnectContext.Clone(dorlavexConnectID), DorlavexConnectContext.GetAll());
            // The status is switched to 201 only when a response object exists; otherwise the
            // framework's default status is left unchanged.
            if (ActionContext?.Response != null)
            {
                ActionContext.Response.StatusCode = HttpStatusCode.Created;
            }
            return clonedConnect;
        }
    }
}
