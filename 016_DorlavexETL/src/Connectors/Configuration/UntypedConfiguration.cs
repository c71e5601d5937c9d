using Newtonsoft.Json.Linq;

namespace Dorlavex.ETL.Connectors.Configuration
{
    /// <summary>
    /// A configuration that has no knowledge of the schema or parameters it contains.
    /// This is useful for setting up a configuration schema during development without needing to know the specifics of the parameters.
    /// A valid schema would be saved in a strongly typed configuration.
    /// </summary>
    public class UntypedConfiguration : IConnectorConfiguration
    {
        /// <summary>
        /// A copy keeps every value, including secrets, since nothing here knows which fields are
        /// secret.
        /// </summary>
        private readonly JObject _configuration;

        public UntypedConfiguration(JObject configuration)
        {
            _configuration = configuration;
        }

        public IConnectorConfiguration WithoutSecrets()
        {
            // Deep clone so edits to the copy do not reach the original.
            return new UntypedConfiguration((_configuration.DeepClone() as JObject)!);
        }

        public string SerialiseAsJSON()
        {
            return _configuration.ToString();
        }
    }
}
