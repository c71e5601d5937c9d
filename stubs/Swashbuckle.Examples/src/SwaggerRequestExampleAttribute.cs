// Stand-in for Swashbuckle.Examples: names the provider of a request body type's example.
using System;

namespace Swashbuckle.Examples
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class SwaggerRequestExampleAttribute : Attribute
    {
        public SwaggerRequestExampleAttribute(Type requestType, Type examplesProviderType)
        {
            RequestType = requestType;
            ExamplesProviderType = examplesProviderType;
        }

        public Type RequestType { get; }

        public Type ExamplesProviderType { get; }
    }
}
