/*
 * Reads and writes the v1 parameter layout, an array of objects holding name, type and value, so
 * parameter types survive a round trip.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ETL.Connectors.Configuration
{
    internal class V1Converter : IParameterConverter
    {
        public IEnumerable<Parameter> Deserialise(JContainer container)
        {
            // Our v1 style is:
            // "parameters": [
            //     {
            //       "name": "parameter_name",
            //       "type" : "text",
            //       "value": "parameter_value"
            //     }
            //   ],
            return container.OfType<JObject>().Select(obj => new Parameter(
                    obj["name"]!.Value<string>()!,
                    ParameterType.From(obj["type"]!.Value<string>()!),
                    obj["value"]?.Value<string>() ?? string.Empty));
        }

        public JContainer Serialise(IEnumerable<Parameter> parameters)
        {
            // Our v1 style is:
            // "parameters": [
            //     {
            //       "name": "parameter_name",
            //       "type" : "text",
            //       "value": "parameter_value"
            //     }
            //   ],
            return new JArray(parameters.Select(p => new JObject()
            {
                ["name"] = p.Name,
                ["type"] = p.Type.Value,
                ["value"] = p.Value
            }));
        }
    }
}
