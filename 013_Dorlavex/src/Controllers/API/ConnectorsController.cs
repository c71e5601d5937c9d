/*
 * Exposes a connector's editable data under api/connectors: the connector itself, its ordered
 * parameter list, and the users allowed to run it. Every action hands its work straight to the
 * injected connector service. The read-only parameter and user routes reuse Get, so they load the
 * whole editing DTO and return one part of it. The write actions return nothing and leave it to
 * the service to apply each change and to report failures. The Swagger attributes describe each
 * route's status codes and payload types for the generated documentation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Dorlavex.Identity;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Connectors.Edit;
using Dorlavex.Models.Swagger;
using Swashbuckle.Swagger.Annotations;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// The route templates spell the placeholder connectorID while the actions take connectorId;
    /// Web API route values match parameter names without regard to case.
    /// </summary>
    [RoutePrefix("api/connectors")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    [SwaggerResponse(System.Net.HttpStatusCode.Unauthorized)]
    public class ConnectorsController : JsonApiController
    {
        /// <summary>
        /// Every action delegates to this service, and the controller keeps no other state.
        /// </summary>
        private readonly IConnectorService _connectorService;

        public ConnectorsController(IConnectorService connectorService)
        {
            _connectorService = connectorService;
        }

        [HttpGet]
        [Route("{connectorID}")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, "The Connector has been fetched.", typeof(ConnectorForEditing))]
        [SwaggerResponse(System.Net.HttpStatusCode.Forbidden)]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Get a Connector by ID")]
        public ConnectorForEditingDTO Get(int connectorId)
        {
            // The result is the service's editing view of the connector, passed through as it is.
            return _connectorService.GetForEditing(connectorId);
        }

        [HttpGet]
        [Route("{connectorID}/parameters")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, "The Connector parameters have been fetched.", typeof(List<ConnectorParameter>))]
        [SwaggerResponse(System.Net.HttpStatusCode.Forbidden)]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Get a Connector by ID")]
        public List<ConnectorParameter> GetParameters(int connectorId)
        {
            // Copies the parameters of the full editing DTO into a new list, so the caller gets a
            // snapshot and not the DTO's own sequence.
            return Get(connectorId).Parameters.ToList();
        }

        [HttpPost]
        [Route("{connectorID}/parameters")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.Created, "A new Connector parameter was created.")]
        [SwaggerResponse(System.Net.HttpStatusCode.BadRequest)]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Create a new Connector parameter.")]
        public void CreateParameter(int connectorId, [FromBody]ConnectorParameterDto dto)
        {
            // The connector ID comes from the route and the new parameter's values come from the
            // JSON body.
            _connectorService.AddParameter(connectorId, dto);
        }

        [HttpPut]
        [Route("{connectorID}/parameters/{parameterID}")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.Created, "A new Connector parameter was created.")]
        [SwaggerResponse(System.Net.HttpStatusCode.BadRequest)]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Create a new Connector parameter.")]
        public void UpdateParameter(int connectorId, int parameterId, [FromBody]ConnectorParameterDto dto)
        {
            // The service receives both IDs from the route, not from the body.
            _connectorService.UpdateParameter(connectorId, parameterId, dto);
        }

        [HttpDelete]
        [Route("{connectorID}/parameters/{parameterID}")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, "The Connector parameter was deleted.")]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Delete a Connector parameter.")]
        public void DeleteParameter(int connectorId, int parameterId)
        {
            _connectorService.DeleteParameter(connectorId, parameterId);
        }

        [HttpPost]
        [Route("{connectorID}/parameters/import")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.Created, "Connector parameter were imported.")]
        [SwaggerResponse(System.Net.HttpStatusCode.BadRequest)]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Imports a collection of Connector parameters.")]
        public void ImportParameters(int connectorId, [FromBody]ConnectorParameterListDto listDto)
        {
            // Only the wrapper's Parameters collection is passed on. A request without a body
            // binds listDto to null, and then this property access throws.
            _connectorService.ImportParameters(connectorId, listDto.Parameters);
        }

        [HttpPut]
        [Route("{connectorID}/parameters/{parameterID}/promote")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, "The Connector parameter was promoted.")]
        [SwaggerResponse(System.Net.HttpStatusCode.BadRequest)]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Promote a Connector parameter, i.e. move it up in the sort seqeunce.")]
        public void PromoteParameter(int connectorId, int parameterId)
        {
            // Promote and demote differ only in direction. Each passes the same pair of route IDs,
            // and the service moves the parameter within the connector's sort sequence.
            _connectorService.PromoteParameter(connectorId, parameterId);
        }

        [HttpPut]
        [Route("{connectorID}/parameters/{parameterID}/demote")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, "The Connector parameter was demoted.")]
        [SwaggerResponse(System.Net.HttpStatusCode.BadRequest)]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Demote a Connector parameter, i.e. move it down in the sort seqeunce.")]
        public void DemoteParameter(int connectorId, int parameterId)
        {
            _connectorService.DemoteParameter(connectorId, parameterId);
        }


        [HttpGet]
        [Route("{connectorID}/users")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, "The users have been fetched.", typeof(IEnumerable<UserId>))]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [System.ComponentModel.Description("Get the users that have permission to run the connector.")]
        public IEnumerable<GlobalIdentifier> GetUsers(int connectorId)
        {
            // Reads the user list from the same editing DTO that Get returns, so each call costs a
            // full connector fetch.
            return Get(connectorId).Users;
        }

        [HttpPut]
        [Route("{connectorID}/users")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(System.Net.HttpStatusCode.NoContent, "The users were updated.")]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound)]
        [SwaggerResponse(System.Net.HttpStatusCode.BadRequest)]
        [System.ComponentModel.Description("Set the users that have permission to run the connector.")]
        public void PutUsers(int connectorId, [FromBody] IEnumerable<GlobalIdentifier> userIds)
        {
            // The full collection from the body goes to the service in one call; the route's
            // description calls this setting the users.
            _connectorService.UpdateUsers(connectorId, userIds);
        }
    }
}
