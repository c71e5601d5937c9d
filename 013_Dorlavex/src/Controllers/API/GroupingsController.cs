/*
 * Exposes create, update, delete and list operations for the groupings of one dimension in one
 * database, under routes keyed by database number and dimension GUID. Every action first runs
 * GuardRequests, which lets only super users through, then hands the work to the injected grouping
 * service. Each service call returns a result object: a failure is rethrown as BadRequestException
 * carrying the service's error, and a success yields its Value as the response body. The
 * controller holds no state beyond the two injected services.
 */
using Newtonsoft.Json;
using Dorlavex.Master.Databases;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Models;
using Dorlavex.Models.Swagger;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/databases")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    [SwaggerResponse(HttpStatusCode.Unauthorized)]
    public class GroupingsController : JsonApiController
    {
        /// <summary>
        /// Decides whether the caller is a super user; GuardRequests consults it before every
        /// service call.
        /// </summary>
        private readonly IAuthorisationRequestor _authorisationRequestor;
        private readonly IGroupingService _groupingService;

        public GroupingsController(IAuthorisationRequestor authorisationRequestor, IGroupingService groupingService)
        {
            _authorisationRequestor = authorisationRequestor;
            _groupingService = groupingService;
        }

        [HttpPost]
        [Route("{databaseId}/design/dimensions/{globalId}/groupings")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The grouping has been created.", typeof(GroupingResponse))]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        public GroupingResponse CreateGrouping(int databaseId, Guid globalId, [FromBody] GroupingRequest request)
        {
            // Runs before the service call, so a request from someone who is not a super user
            // reaches no grouping operation. The int route value is then cast to DatabaseId; for
            // example, POST api/databases/7/design/dimensions/{globalId}/groupings passes
            // (DatabaseId)7.
            GuardRequests();

            var grouping = _groupingService.CreateGrouping((DatabaseId)databaseId, globalId, request);

            if (grouping.IsFailure)
            {
                throw new BadRequestException(grouping.Error);
            }

            return grouping.Value;
        }

        [HttpPut]
        [Route("{databaseId}/design/dimensions/{globalId}/groupings/{correlationId}")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The grouping has been updated.", typeof(GroupingResponse))]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        public GroupingResponse UpdateGrouping(int databaseId, Guid globalId, Guid correlationId, [FromBody] GroupingRequest request)
        {
            GuardRequests();

            // The correlationId route segment picks which grouping of the dimension the request
            // body replaces.
            var grouping = _groupingService.UpdateGrouping((DatabaseId)databaseId, globalId, correlationId, request);

            if (grouping.IsFailure)
            {
                throw new BadRequestException(grouping.Error);
            }

            return grouping.Value;
        }

        [HttpDelete]
        [Route("{databaseId}/design/dimensions/{globalId}/groupings/{correlationId}")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The grouping has been deleted.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        public void DeleteGrouping(int databaseId, Guid globalId, Guid correlationId)
        {
            GuardRequests();

            // The result has no value on success, so the action is void and the client gets only
            // the status; a failure still becomes BadRequestException.
            var result = _groupingService.DeleteGrouping((DatabaseId)databaseId, globalId, correlationId);

            if (result.IsFailure)
            {
                throw new BadRequestException(result.Error);
            }
        }

        [HttpGet]
        [Route("{databaseId}/design/dimensions/{globalId}/groupings")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The groupings have been fetched", typeof(IEnumerable<GroupingResponse>))]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        public IEnumerable<GroupingResponse> GetGroupings(int databaseId, Guid globalId)
        {
            GuardRequests();

            // The list comes back whole or not at all: a failed lookup throws instead of returning
            // an empty or partial set.
            var groupings = _groupingService.GetGroupings((DatabaseId)databaseId, globalId);

            if (groupings.IsFailure)
            {
                throw new BadRequestException(groupings.Error);
            }

            return groupings.Value;
        }

        /// <summary>
        /// Shared gate for all four actions: it throws NotAuthorisedException when the requestor
        /// reports that the caller is not a super user, and returns normally otherwise.
        /// </summary>
        private void GuardRequests()
        {
            if (!_authorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException();
            }
        }
    }
}
