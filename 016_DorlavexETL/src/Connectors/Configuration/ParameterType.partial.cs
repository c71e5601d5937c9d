/*
 * Supplies the Newtonsoft converter and the debugger view named by ParameterType's attributes. The
 * converter writes the plain string, and it reads a string back through Deserialize. Deserialize
 * trims the string and returns the shared Text, Secret or Private instance, or throws for any
 * other value.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.ETL.Connectors.Configuration;
using Vogen;

namespace Dorlavex.ETL.Connectors.Configuration;

public partial struct ParameterType
{
    private class ParameterTypeNewtonsoftJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(ParameterType);

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            var typedValue = (ParameterType)value!;
            serializer.Serialize(writer, typedValue.Value);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            var value = serializer.Deserialize<string>(reader);
            // A JSON null becomes a null result rather than a validation error.
            if (value is null)
            {
                return null;
            }
            
            return Deserialize(value);
        }
    }

    internal sealed class ParameterTypeDebugView
    {
        private readonly ParameterType _t;

        private ParameterTypeDebugView(ParameterType t) => _t = t;

        public bool IsInitialized => _t._isInitialized;

        public string UnderlyingType => "System.String";

        /// <summary>
        /// Reads the private fields directly, so an uninitialised value shows a placeholder instead
        /// of throwing as the Value property would.
        /// </summary>
        public string Value => _t._isInitialized ? _t._value.ToString() : "[not initialized]";

        public string Conversions => "NewtonsoftJson";
    }
}
