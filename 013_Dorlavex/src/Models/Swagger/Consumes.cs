/*
 * Replaces an operation's consumes list with the content types of a SwaggerConsumesAttribute on
 * its controller or action, rather than extending it, and leaves the operation untouched when no
 * such attribute is present.
 */
using Swashbuckle.Swagger;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Description;

namespace Dorlavex.Models.Swagger
{
    public class Consumes : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            var contentTypesFromAttribute = apiDescription.GetControllerAndActionAttributes<SwaggerConsumesAttribute>().SingleOrDefault();

            if (contentTypesFromAttribute == null)
                return;

            operation.consumes.Clear();
            operation.consumes = contentTypesFromAttribute.ContentTypes.ToList();
        }
    }
}
