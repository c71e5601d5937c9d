/*
 * Serialized as its name through StringEnumConverter; Classic is the only engine.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorlavex.Models.QueryExecution
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueryEngine
    {
        Classic,
    }
}
