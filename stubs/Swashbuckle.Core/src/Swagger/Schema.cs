// Stand-in for Swashbuckle.Core: a JSON schema of a Swagger 2.0 document.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Swashbuckle.Swagger
{
    public class Schema
    {
        [JsonProperty("$ref")]
        public string @ref;

        public string type;

        public string format;

        public string description;

        public Schema items;

        public IDictionary<string, Schema> properties;

        public object example;
    }
}
