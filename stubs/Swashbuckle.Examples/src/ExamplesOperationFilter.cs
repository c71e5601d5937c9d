// Stand-in for Swashbuckle.Examples: puts each provider's example on its response, or on the request type's definition.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Swashbuckle.Examples
{
    public class ExamplesOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            foreach (var attribute in apiDescription.ActionDescriptor.GetCustomAttributes<SwaggerResponseExampleAttribute>())
            {
                if (operation.responses.TryGetValue(((int)attribute.StatusCode).ToString(), out var response))
                {
                    response.examples = new Dictionary<string, object> { { "application/json", Example(attribute.ExamplesProviderType) } };
                }
            }

            foreach (var attribute in apiDescription.ActionDescriptor.GetCustomAttributes<SwaggerRequestExampleAttribute>())
            {
                var schema = schemaRegistry.GetOrRegister(attribute.RequestType);
                var definition = schema.@ref == null ? schema : schemaRegistry.Definitions[schema.@ref.Substring("#/definitions/".Length)];
                definition.example = Example(attribute.ExamplesProviderType);
            }
        }

        private static object Example(Type providerType) => ((IExamplesProvider)Activator.CreateInstance(providerType)).GetExamples();
    }
}
