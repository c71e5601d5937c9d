// Stand-in for Swashbuckle.Examples: copies [Description] texts of model properties onto their schema properties.
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Swashbuckle.Examples
{
    public class DescriptionOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            var types = apiDescription.ParameterDescriptions.Select(p => p.ParameterDescriptor?.ParameterType)
                .Concat(new[] { apiDescription.ResponseDescription.ResponseType ?? apiDescription.ResponseDescription.DeclaredType })
                .Where(t => t != null);
            foreach (var type in types)
            {
                var schema = schemaRegistry.GetOrRegister(type);
                if (schema.@ref == null || !schemaRegistry.Definitions.TryGetValue(schema.@ref.Substring("#/definitions/".Length), out var definition))
                {
                    continue;
                }
                foreach (var property in type.GetProperties())
                {
                    var description = property.GetCustomAttribute<DescriptionAttribute>()?.Description;
                    if (description != null && definition.properties.TryGetValue(property.Name, out var propertySchema))
                    {
                        propertySchema.description = description;
                    }
                }
            }
        }
    }
}
