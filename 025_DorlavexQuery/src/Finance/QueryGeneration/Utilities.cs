/*
 * Copies a model by serializing it to JSON with Json.NET and deserializing that text into a new T.
 */
using Newtonsoft.Json;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public static class Utilities
    {
        public static T Clone<T>(T model)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(model));
        }
    }
}
