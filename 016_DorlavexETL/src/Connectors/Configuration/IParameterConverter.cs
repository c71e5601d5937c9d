/*
 * Converts an iteration's parameters between Parameter objects and one schema version's JSON
 * layout, in both directions.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Dorlavex.ETL.Connectors.Configuration
{
    internal interface IParameterConverter
    {
        IEnumerable<Parameter> Deserialise(JContainer container);

        JContainer Serialise(IEnumerable<Parameter> parameters);
    }
}
