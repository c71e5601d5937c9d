/*
 * Holds a configuration JSON object and reads its schema_version, defaulting to 0 when the key is
 * absent; serialising returns the object's text with no upgrade or validation.
 */
using Newtonsoft.Json.Linq;

namespace Dorlavex.ETL.Connectors.Configuration
{
    public class ConfigurationSchema
    {
        private static int DEFAULT_VERSION = 0;
        private readonly JObject _configuration;

        public int SchemaVersion { get; private set; }

        public ConfigurationSchema(JObject configuration)
        {
            _configuration = configuration;

            SchemaVersion = _configuration[PropertyNames.SCHEMA_VERSION]?.Value<int>() ?? DEFAULT_VERSION;
        }

        public string SerialiseAsJSON()
        {
            return _configuration.ToString();
        }

        private static class PropertyNames
        {
            public const string SCHEMA_VERSION = "schema_version";
        }
    }
}
