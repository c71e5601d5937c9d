// Stand-in for Swashbuckle.Core: attribute lookup over an action and its controller.
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Description;

namespace Swashbuckle.Swagger
{
    public static class ApiDescriptionExtensions
    {
        public static IEnumerable<T> GetControllerAndActionAttributes<T>(this ApiDescription apiDescription)
            where T : class
        {
            return apiDescription.ActionDescriptor.ControllerDescriptor.GetCustomAttributes<T>()
                .Concat(apiDescription.ActionDescriptor.GetCustomAttributes<T>());
        }
    }
}
