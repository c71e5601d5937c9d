/*
 * Replaces each Swagger operation's produces list with the content types of its
 * SwaggerProducesAttribute, and leaves operations without one unchanged.
 */
using System.Linq;
using System.Web.Http.Description;
using Dorlavex.Models.Swagger;
using Swashbuckle.Swagger;

public class Produces : IOperationFilter
{
    public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
    {
        // SingleOrDefault throws if more than one such attribute is found across the controller
        // and the action.
        var produces = apiDescription.GetControllerAndActionAttributes<SwaggerProducesAttribute>()
            .SingleOrDefault();

        if (produces == null)
        {
            return;
        }
        
        operation.produces.Clear();
        operation.produces = produces.ContentTypes.ToList();
    }
}
