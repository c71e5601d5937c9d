/*
 * Sets each Swagger operation's summary from the [Description] attribute on its Web API action, or
 * to null when the action has none.
 */
using Swashbuckle.Swagger;
using System.ComponentModel;
using System.Linq;
using System.Web.Http.Description;

namespace Dorlavex.Models.Swagger
{
    public class ActionDescriptionOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            operation.summary = apiDescription.ActionDescriptor.GetCustomAttributes<DescriptionAttribute>()
                                    .FirstOrDefault()?.Description;
        }
    }
}
