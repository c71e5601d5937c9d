/*
 * Plain integer JSON converters that the global-identifier converters fall back to when their
 * registered instance is disabled, each with a shared singleton Instance. The single, nullable,
 * list and array forms read numbers or numeric strings and write bare numbers.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Identity
{
    public class IntConverter : JsonConverter<int>
    {
        public static IntConverter Instance { get; } = new IntConverter();

        public override int ReadJson(JsonReader reader, Type objectType, int existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Convert.ToInt32 accepts the long Json.NET yields for integers as well as numeric
            // strings. A null token gives 0, and values beyond int range throw OverflowException.
            return Convert.ToInt32(reader.Value);
        }

        public override void WriteJson(JsonWriter writer, int value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }

    public class IntNullableConverter : JsonConverter<int?>
    {
        public static IntNullableConverter Instance { get; } = new IntNullableConverter();

        public override int? ReadJson(JsonReader reader, Type objectType, int? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
                return null;
            // Json.NET usually reports integers as long, so those skip this check and are
            // converted at the last line.
            if (reader.Value is int i)
                return i;
            if (reader.Value is string s)
            {
                // Only an empty string maps to null; whitespace such as " " reaches
                // Convert.ToInt32 and throws FormatException.
                if (string.IsNullOrEmpty(s))
                    return null;
                return Convert.ToInt32(s);
            }
            return Convert.ToInt32(reader.Value);
        }

        public override void WriteJson(JsonWriter writer, int? value, JsonSerializer serializer)
        {
            if (value.HasValue)
                writer.WriteValue(value.Value);
            else
                writer.WriteNull();
        }
    }

    public class IntListConverter : JsonConverter<IEnumerable<int>>
    {
        public static IntListConverter Instance { get; } = new IntListConverter();

        public override IEnumerable<int> ReadJson(JsonReader reader, Type objectType, IEnumerable<int> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var items = new List<int>();
            // Reads element by element until EndArray, so [1,"2"] gives [1, 2] and [] gives an
            // empty list.
            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
                items.Add(Convert.ToInt32(reader.Value));
            }
            return items;
        }

        public override void WriteJson(JsonWriter writer, IEnumerable<int> value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var item in value)
                writer.WriteValue(item);
            writer.WriteEndArray();
        }
    }

    public class IntArrayConverter : JsonConverter<int[]>
    {
        public static IntArrayConverter Instance { get; } = new IntArrayConverter();

        public override int[] ReadJson(JsonReader reader, Type objectType, int[] existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Reuses the list reader and copies the result into an array, so a JSON null stays a
            // null array.
            return IntListConverter.Instance.ReadJson(reader, objectType, existingValue, hasExistingValue, serializer)?.ToArray();
        }

        public override void WriteJson(JsonWriter writer, int[] value, JsonSerializer serializer)
        {
            // The int[] is passed straight through as IEnumerable<int>, so the output matches the
            // list converter's.
            IntListConverter.Instance.WriteJson(writer, value, serializer);
        }
    }
}
