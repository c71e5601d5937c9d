/*
 * Exposes a POST action that applies a live edit to a database. A feature flag gates the action,
 * and a null body is rejected. The DTO is then converted to a model with the route's databaseId
 * and passed to IEditDatabaseService. An error from either the conversion or the execution becomes
 * a 400 carrying the error text; otherwise a fixed success message is returned.
 */
using System.Net;
using System.Web.Http;
using System.Web.Http.Description;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Databases.Edit;
using Dorlavex.Master.Databases.Edit.Dto;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Swagger;
using Shared.Exceptions;
using Swashbuckle.Swagger.Annotations;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/databases")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    public class EditDatabaseController : JsonApiController
    {
        public EditDatabaseController(
            IEditDatabaseService editDatabaseService,
            IFeatureFlagRepository featureFlagRepository)
        {
            EditDatabaseService = editDatabaseService;
            FeatureFlagRepository = featureFlagRepository;
        }

        private IEditDatabaseService EditDatabaseService { get; }

        private IFeatureFlagRepository FeatureFlagRepository { get; }
        
        [HttpPost]
        [Route("{databaseId}/live-edit")]
        [SwaggerResponse(HttpStatusCode.OK)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [SwaggerProduces("application/json")]
        public IHttpActionResult EditDatabase(int databaseId, [FromBody] EditDatabaseRequestDto requestDto)
        {
            // The flag is checked before the body, so with the feature off every call hits
            // NotFoundException, whatever it sends.
            GuardRequest();
            ValidateRequest(requestDto);

            // Bind runs Execute only when ToModel succeeds; a conversion error skips the service
            // and becomes result.Error.
            var result = requestDto.ToModel(databaseId)
                .Bind(request => EditDatabaseService.Execute(request));

            if (!result.IsSuccess)
            {
                return BadRequest(result.Error);
            }

            return Ok("All commands were executed successfully.");
        }

        private void GuardRequest()
        {
            if (!FeatureFlagRepository.Feature_EnableDatabaseEditing)
            {
                // The action behaves as if absent while the feature flag is off.
                throw new NotFoundException(typeof(EditDatabaseController));
            }
        }

        private void ValidateRequest(EditDatabaseRequestDto requestDto)
        {
            if (requestDto == null)
            {
                throw new Shared.Exceptions.BadRequestException("Request cannot be empty.");
            }
        }
    }
}
