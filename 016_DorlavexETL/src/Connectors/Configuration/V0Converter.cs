/*
 * Reads and writes the v0 parameter layout, a flat JSON object of name-to-value properties. Types
 * are not stored, so every parameter read is Text, and writing drops the type, e.g. a Secret
 * becomes a plain value.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ETL.Connectors.Configuration
{
    internal class V0Converter : IParameterConverter
    {
        public IEnumerable<Parameter> Deserialise(JContainer container)
        {
            // Our v0 style is:
            // "parameter_name": "parameter_value"
            return container.OfType<JProperty>().Select(property => new Parameter(property.Name, ParameterType.Text, property.Value.ToString()));
        }

        public JContainer Serialise(IEnumerable<Parameter> parameters)
        {
            // Our v0 style is:
            // "parameter_name": "parameter_value"
            return new JObject(parameters.Select(p => new JProperty(p.Name, p.Value)));
        }
    }
}
