/*
 * Marks a controller or action with the request content types that the Consumes filter writes into
 * the operation's consumes list.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.Swagger
{
    [AttributeUsage(
        AttributeTargets.Class 
        | AttributeTargets.Method)]
    public sealed class SwaggerConsumesAttribute : Attribute
    {
        public SwaggerConsumesAttribute(params string[] contentTypes)
        {
            ContentTypes = contentTypes;
        }

        public IEnumerable<string> ContentTypes { get; }
    }
}
