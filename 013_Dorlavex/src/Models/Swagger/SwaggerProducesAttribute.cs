/*
 * Marks a controller or action with response content types, in the same shape as
 * SwaggerConsumesAttribute; each target may carry only one, since AllowMultiple is off.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.Swagger
{
    [AttributeUsage(
        AttributeTargets.Class
        | AttributeTargets.Method)]
    public sealed class SwaggerProducesAttribute : Attribute
    {
        public SwaggerProducesAttribute(params string[] contentTypes)
        {
            ContentTypes = contentTypes;
        }

        public IEnumerable<string> ContentTypes { get; }
    }
}
