/*
 * Holds one iteration of a configuration: an enabled flag that is true when absent, an optional
 * name, and a list of parameters. The schema version picks the JSON layout, V0Converter for 0 and
 * V1Converter for any other value, both when reading and when writing. As a result, an iteration
 * read in one layout can be written in another. WithoutSecrets copies the iteration with each
 * parameter passed through Parameter.WithoutSecrets.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ETL.Connectors.Configuration
{
    public class Iteration
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();
        private readonly bool _enabled;

        public string? Name { get; }
        public IEnumerable<Parameter> Parameters
        {
            get
            {
                foreach (var parameter in _parameters)
                {
                    yield return parameter;
                }

            }
        }

        public Iteration(JObject configuration, int schemaVersion)
        {
            _enabled = configuration["enabled"]?.Value<bool>() ?? true;
            Name = configuration["name"]?.Value<string>();
            var converter = schemaVersion switch
            {
                0 => (IParameterConverter)new V0Converter(),
                _ => new V1Converter(),
            };
            if (configuration["parameters"] is not null)
            {
                // ToList builds the converter's lazy sequence once, so value changes made later by
                // MergeSecretsFrom stay on these objects.
                _parameters = converter.Deserialise(configuration["parameters"] as JContainer).ToList();
            }
            
        }

        private Iteration(bool enabled, string name, IEnumerable<Parameter> parameters)
        {
            _enabled = enabled;
            Name = name;
            _parameters = parameters.ToList();
        }

        public Iteration WithoutSecrets()
        {
            return new Iteration(_enabled, Name, _parameters.Select(p => p.WithoutSecrets()));
        }

        public JObject SerialiseAsJSON(int schemaVersion)
        {
            var converter = schemaVersion switch
            {
                0 => (IParameterConverter)new V0Converter(),
                _ => new V1Converter(),
            };
            var output = new JObject();
            output["enabled"] = _enabled;
            // A blank or whitespace name is left out of the output, so reading it back gives a
            // null Name.
            if (!string.IsNullOrWhiteSpace(Name))
            {
                output["name"] = Name;
            }
            output["parameters"] = converter.Serialise(_parameters);

            return output;
        }
    }
}
