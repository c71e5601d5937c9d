/*
 * Wraps a connector configuration JSON object that must contain source_name and extracts. Its
 * optional iterations array is parsed into Iteration objects using the document's schema_version,
 * or 0 when that key is absent. The parsed iterations are authoritative: ResyncConfiguration
 * writes them back over the JSON before output, so parameter changes reach the text.
 * WithoutSecrets gives a deep-cloned copy with secrets blanked, and MergeSecretsFrom refills
 * blanked secrets from an earlier saved copy. Serialising at a higher version upgrades this
 * instance in place.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ETL.Connectors.Configuration
{
    public class ApiSyncConfiguration : IConnectorConfiguration
    {
        private static int DEFAULT_VERSION = 0;
        /// <summary>
        /// Below this version every parameter is read as Text, so there are no secrets to merge.
        /// </summary>
        private static int ITERATION_SECRETS_VERSION = 1;
        private static string[] REQUIRED_PROPERTIES = new[] { PropertyNames.SOURCE_NAME, PropertyNames.EXTRACTS };
        private readonly JObject _configuration;
        private List<Iteration> _iterations = new List<Iteration>();

        public static bool CanHandle(JObject configuration)
        {
            // An explicit JSON null counts as present, since the indexer returns a null-typed
            // JValue rather than C# null.
            return REQUIRED_PROPERTIES.All(p => configuration[p] is not null);
        }

        public int SchemaVersion { get; private set; }

        public IEnumerable<Iteration> Iterations
        {
            get
            {
                foreach (var iteration in _iterations)
                {
                    yield return iteration;
                }
            }
        }

        public ApiSyncConfiguration(JObject configuration)
        {
            if (!CanHandle(configuration))
            {
                throw new ArgumentException("Invalid configuration for ApiSyncConfiguration. Required properties are missing.");
            }
            _configuration = configuration;

            SchemaVersion = _configuration[PropertyNames.SCHEMA_VERSION]?.Value<int>() ?? DEFAULT_VERSION;

            // An absent or non-array iterations value leaves the list empty, and
            // ResyncConfiguration then keeps that value as written.
            if (_configuration[PropertyNames.ITERATIONS] is JToken iterationsToken)
            {
                if (iterationsToken is JArray iterationsArray)
                {
                    foreach (var iterationObject in iterationsArray)
                    {
                        _iterations.Add(new Iteration(iterationObject.Value<JObject>(), SchemaVersion));
                    }
                }
            }
        }

        private ApiSyncConfiguration(JObject configuration, int schemaVersion, IEnumerable<Iteration> iterations)
        {
            _configuration = configuration;
            SchemaVersion = schemaVersion;
            // ToList runs the lazy WithoutSecrets projection once, and the resync then rewrites
            // the cloned JSON's iterations with the blanked values.
            _iterations = iterations.ToList();
            ResyncConfiguration();
        }

        public IConnectorConfiguration WithoutSecrets()
        {
            return new ApiSyncConfiguration((_configuration.DeepClone() as JObject)!,
                SchemaVersion,
                _iterations.Select(i => i.WithoutSecrets()));
        }

        private void ResyncConfiguration()
        {
            if (SchemaVersion > 0)
            {
                _configuration[PropertyNames.SCHEMA_VERSION] = SchemaVersion;
            }

            // An empty list keeps the original iterations token; otherwise that token is replaced
            // by the iterations serialised in the current version's layout.
            if (_iterations.Any())
            {
                _configuration[PropertyNames.ITERATIONS] = new JArray(_iterations.Select(i => i.SerialiseAsJSON(SchemaVersion)));
            }
        }

        public void MergeSecretsFrom(ApiSyncConfiguration? previousSavedVersion)
        {
            if (previousSavedVersion == null) return;
            if (SchemaVersion < ITERATION_SECRETS_VERSION) return;

            foreach (var iteration in _iterations)
            {
                var previousIteration = previousSavedVersion.Iterations.FirstOrDefault(i => i.Name == iteration.Name);
                if (previousIteration != null)
                {
                    foreach (var param in iteration.Parameters)
                    {
                        var previousParam = previousIteration.Parameters.FirstOrDefault(p => p.Name == param.Name);
                        if (previousParam != null)
                        {
                            // Only an empty secret is refilled, as left by WithoutSecrets or by
                            // V1Converter for a missing value; e.g. incoming apiKey '' with saved
                            // apiKey 'abc' becomes 'abc', while a new non-empty value is kept.
                            if (param.Type == ParameterType.Secret
                                && param.Value == string.Empty)
                            {
                                param.Value = previousParam.Value;
                            }
                        }
                    }
                }
            }
        }

        public string SerialiseAsJSON() => SerialiseAsJSON(SchemaVersion);

        public string SerialiseAsJSON(int schemaVersion)
        {
            // A lower target never downgrades. An upgrade changes SchemaVersion and the JSON of
            // this instance for later calls too.
            if (SchemaVersion < schemaVersion)
            {
                UpgradeTo(schemaVersion);
            }

            ResyncConfiguration();

            return _configuration.ToString();
        }

        private void UpgradeTo(int schemaVersion)
        {
            var lastSchemaVersion = SchemaVersion;
            while (SchemaVersion < schemaVersion)
            {
                if (SchemaVersion == 0)
                {
                    UpgradeFromV0ToV1();
                }

                // Only a v0 step exists, so e.g. a target of 2 upgrades 0 to 1, makes no progress
                // on the next pass and stops here at 1.
                if (SchemaVersion == lastSchemaVersion)
                {
                    // This is an impossible situation, however we want to make sure we exit this loop always should something happen.
                    break;
                }

                lastSchemaVersion = SchemaVersion;
            }
        }

        private void UpgradeFromV0ToV1()
        {
            if (SchemaVersion == 0)
            {
                SchemaVersion = 1;
                if (!_configuration.ContainsKey(PropertyNames.SCHEMA_VERSION))
                {
                    _configuration.AddFirst(new JProperty(PropertyNames.SCHEMA_VERSION, SchemaVersion));
                }
            }
        }

        private static class PropertyNames
        {
            public const string SCHEMA_VERSION = "schema_version";
            public const string SOURCE_NAME = "source_name";
            public const string RUNTIME_SETTINGS = "runtime_settings";
            public const string EXTRACTS = "extracts";
            public const string ITERATIONS = "iterations";
        }
    }
}
