/*
 * Tags a controller or action with a SwaggerApiVersion value; because AllowMultiple is set, one
 * target can carry several such versions.
 */
using System;

namespace Dorlavex.Models.Swagger
{
    [AttributeUsage(
        AttributeTargets.Class
        | AttributeTargets.Method, 
        AllowMultiple = true)]
    public sealed class SwaggerDocumentationVersionAttribute : Attribute
    {
        public SwaggerDocumentationVersionAttribute(SwaggerApiVersion apiVersion)
        {
            ApiVersion = apiVersion;
        }

        public SwaggerApiVersion ApiVersion { get; }
    }
}
