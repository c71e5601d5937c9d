/*
 * Converts enum values to and from JSON text for Json.NET. Writing uses the value's description
 * text, and reading accepts a number, a description or a member name. Nullable enums are handled
 * by unwrapping them to the underlying enum type.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Shared.Extensions;

namespace Shared
{
    /// <summary>
    /// Writes an enum value as the text of its [Description] attribute (its name when it has none), and
    /// reads a value back from that text or from the name or number.
    /// </summary>
    public class DescriptionEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(((Enum)value).GetDescription());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null is accepted only for a nullable enum target; for a plain enum it
                // throws.
                if (enumType != objectType) return null;
                throw new JsonSerializationException($"Null is not a value of {enumType.Name}.");
            }
            if (reader.TokenType == JsonToken.Integer)
            {
                // Integer tokens skip the text lookup. Enum.ToObject takes the number as it is,
                // including a number that names no member.
                return Enum.ToObject(enumType, Convert.ToInt64(reader.Value));
            }

            var text = reader.Value?.ToString();
            // Matching ignores case and takes the first member, in Enum.GetValues order, whose
            // description or name equals the text.
            var match = Enum.GetValues(enumType).Cast<Enum>()
                .FirstOrDefault(v => string.Equals(v.GetDescription(), text, StringComparison.OrdinalIgnoreCase)
                                     || string.Equals(v.ToString(), text, StringComparison.OrdinalIgnoreCase));
            if (match == null)
            {
                throw new JsonSerializationException($"'{text}' is not a value of {enumType.Name}.");
            }
            return match;
        }
    }
}
