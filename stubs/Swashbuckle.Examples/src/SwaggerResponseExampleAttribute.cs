// Stand-in for Swashbuckle.Examples: names the provider of a response's example.
using System;
using System.Net;

namespace Swashbuckle.Examples
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class SwaggerResponseExampleAttribute : Attribute
    {
        /// <summary>
        /// Swashbuckle.Examples' attribute also takes optional contract-resolver and JSON-converter
        /// types; this stub does not.
        /// </summary>
        public SwaggerResponseExampleAttribute(HttpStatusCode statusCode, Type examplesProviderType)
        {
            StatusCode = statusCode;
            ExamplesProviderType = examplesProviderType;
        }

        public HttpStatusCode StatusCode { get; }

        public Type ExamplesProviderType { get; }
    }
}
