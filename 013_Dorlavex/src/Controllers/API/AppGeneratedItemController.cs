/*
 * Exposes two endpoints for creating and updating the app-generated items of a source. Both
 * actions follow the same order: check that the caller is a super user, turn any model binding
 * errors into a bad request, map the body DTO into a service request with typed ids and column
 * definitions, call the app-generated item service, and map the returned item to a response DTO.
 * Because the checks come first, an unauthorised or invalid request never reaches the mapping or
 * the service. The only state is the two injected dependencies.
 */
using Dorlavex.ETL.SyncSources;
using Dorlavex.Models.Swagger;
using Dorlavex.Sync.DataLoad.AppGeneratedItem;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Swashbuckle.Swagger.Annotations;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// Combined with the action routes, this gives POST api/sources/{sourceId}/app-generated-item
    /// and PUT api/sources/{sourceId}/app-generated-item/{itemId}.
    /// </summary>
    [RoutePrefix("api/sources")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    [SwaggerResponse(HttpStatusCode.Unauthorized)]
    public class AppGeneratedItemController : JsonApiController
    {
        private readonly IAppGeneratedItemService _generatedItemService;
        private readonly IAuthorisationRequestor _authorisationRequestor;

        public AppGeneratedItemController(IAppGeneratedItemService generatedItemService,
            IAuthorisationRequestor authorisationRequester)
        {
            _generatedItemService = generatedItemService;
            _authorisationRequestor = authorisationRequester;
        }

        [HttpPost]
        [Route("{sourceId}/app-generated-item")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.Created, "The Item has been generated.")]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Create a new generated item for a source.")]
        public AppGeneratedItemResponseDto Create(int sourceId, [FromBody] CreateAppGeneratedItemRequestDto createItemDto)
        { 
            // Runs before validation, so a caller who is not a super user gets
            // NotAuthorisedException even when the body is also invalid.
            GuardRequests();
            ValidateModel();
            var request = CreateRequestFromDto(createItemDto);
            // The route integers become typed ids through explicit casts, and only at this
            // boundary.
            var result = _generatedItemService.CreateAppGeneratedItem((SyncSourceId)sourceId, request);
            return ToResponseDto(result);
        }

        [HttpPut]
        [Route("{sourceId}/app-generated-item/{itemId}")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The Item has been updated.")]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Update a generated item on a source.")]
        public AppGeneratedItemResponseDto Update(int sourceId, int itemId, [FromBody] UpdateAppGeneratedItemRequestDto updateItemDto)
        { 
            GuardRequests();
            ValidateModel();
            // The update request carries no name, so an update can change the data id and the
            // expected columns but not the item's name.
            var request = UpdateRequestFromDto(updateItemDto);
            var result = _generatedItemService.UpdateAppGeneratedItem((SyncSourceId)sourceId, (SyncItemId)itemId, request);
            return ToResponseDto(result);
        }

        private void GuardRequests()
        {
            if (!_authorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException();
            }
        }

        private void ValidateModel()
        {
            if (!ModelState.IsValid)
            {
                // Flattens every error of every field; for example, two failing fields with one
                // error each give a header line followed by two message lines.
                var messages = ModelState.Values.SelectMany(values => values.Errors.Select(error => error.ErrorMessage));
                throw new BadRequestException($"Model requirements not met, failed for following reason(s):{Environment.NewLine}{string.Join(Environment.NewLine, messages)}");
            }
        }

        private CreateAppGeneratedItemRequest CreateRequestFromDto(CreateAppGeneratedItemRequestDto dto)
        {
            // Columns keep the order in which they arrive, and each name and type is cast to its
            // typed form.
            return new CreateAppGeneratedItemRequest(
                (Master.Abstractions.AppGeneratedItems.AppGeneratedDataId)dto.AppGeneratedDataId,
                (ETL.SyncSources.SyncItemName)dto.Name,
                new ColumnDefinitionCollection(
                    dto.ExpectedColumns.Select(column =>
                        new ColumnDefinition((ETL.SqlColumnName)column.Name, (Sync.DataLoad.SyncDataType)column.Type))
                )
            );
        }

        private UpdateAppGeneratedItemRequest UpdateRequestFromDto(UpdateAppGeneratedItemRequestDto dto)
        {
            return new UpdateAppGeneratedItemRequest(
                (Master.Abstractions.AppGeneratedItems.AppGeneratedDataId)dto.AppGeneratedDataId,
                new ColumnDefinitionCollection(
                    dto.ExpectedColumns.Select(column =>
                        new ColumnDefinition((ETL.SqlColumnName)column.Name, (Sync.DataLoad.SyncDataType)column.Type))
                )
            );
        }

        private AppGeneratedItemResponseDto ToResponseDto(AppGeneratedItem model)
        {
            // Unwraps each typed value back to its primitive; ToArray builds the column array here
            // rather than leaving a deferred query in the response.
            return new AppGeneratedItemResponseDto
            {
                Id = model.Id.Value,
                SourceId = model.SourceId.Value,
                AppGeneratedDataId = model.AppGeneratedDataId.Value,
                Name = model.Name.Value,
                ExpectedColumns = model.ColumnDefinitions.Select(contract => new Sync.CrossRuntime.WebApi.ColumnDto
                {
                    Name = contract.Name.Value,
                    Type = contract.Type.Value
                }).ToArray()
            };
        }
    }
}
