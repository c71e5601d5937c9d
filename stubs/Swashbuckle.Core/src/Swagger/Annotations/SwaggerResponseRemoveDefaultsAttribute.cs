// Stand-in for Swashbuckle.Core: an action or controller carrying it gets no default 200/204 response.
using System;

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class SwaggerResponseRemoveDefaultsAttribute : Attribute
    {
    }
}
