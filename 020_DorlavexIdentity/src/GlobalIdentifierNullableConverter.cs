/*
 * Converts a nullable int id to and from a global-identifier string, using the same forwarding
 * scheme as the non-nullable converter. Public-constructor instances find the first
 * GlobalIdentifierNullableConverter<T> in the serializer's Converters and defer to it. That
 * registered instance passes values to the first IntNullableConverter when disabled, and otherwise
 * maps them through its lookup. Nulls survive both directions: they are written as JSON null and
 * read back as null. Without a registered instance, or when called on the registered one itself,
 * an ApplicationException is thrown.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Dorlavex.Identity
{
    public class GlobalIdentifierNullableConverter<T> : JsonConverter<int?>
        where T : IGlobalIdentifiable<T, int>
    {
        private IGlobalIdentifierLookup GlobalIDLookup { get; }
        private bool Disabled { get; }
        private bool AllowNoLookup { get; }

        public GlobalIdentifierNullableConverter()
            : this(true)
        { }

        public GlobalIdentifierNullableConverter(bool allowNoLookup)
        {
            LookForExistingConverter = true;
            GlobalIDLookup = null;
            Disabled = false;
            AllowNoLookup = allowNoLookup;
        }

        internal GlobalIdentifierNullableConverter(IGlobalIdentifierLookup globalIdLookup, bool disabled)
        {
            LookForExistingConverter = false;
            GlobalIDLookup = globalIdLookup;
            Disabled = disabled;
            AllowNoLookup = false;
        }

        private bool LookForExistingConverter { get; }

        public override void WriteJson(JsonWriter writer, int? value, JsonSerializer serializer)
        {
            if (LookForExistingConverter)
            {
                var existingConverter = serializer.Converters.OfType<GlobalIdentifierNullableConverter<T>>().FirstOrDefault();
                if (existingConverter != null)
                {
                    if (existingConverter.Disabled)
                    {
                        // Relies on an IntNullableConverter also being registered; otherwise
                        // FirstOrDefault returns null here.
                        serializer.Converters.OfType<IntNullableConverter>().FirstOrDefault().WriteJson(writer, value, serializer);
                        return;
                    }
                    else
                    {
                        existingConverter.WriteJson(writer, value);
                        return;
                    }
                }
            }
            throw new System.ApplicationException("GlobalIdentifierConverters not set up properly");
        }

        private void WriteJson(JsonWriter writer, int? value)
        {
            // Only a present value reaches the lookup; a missing one is written as a JSON null
            // token.
            if (value.HasValue)
            {
                writer.WriteValue(GlobalIDLookup.ToGlobalId<T>(value.Value));
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override int? ReadJson(JsonReader reader, Type objectType, int? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (LookForExistingConverter)
            {
                var existingConverter = serializer.Converters.OfType<GlobalIdentifierNullableConverter<T>>().FirstOrDefault();
                if (existingConverter != null)
                {
                    if (existingConverter.Disabled)
                    {
                        return serializer.Converters.OfType<IntNullableConverter>().FirstOrDefault().ReadJson(reader, objectType, existingValue, hasExistingValue, serializer);
                    }
                    else
                    {
                        // Uses this forwarding instance's allowNoLookup setting rather than the
                        // registered instance's fixed false.
                        return existingConverter.ReadJson(reader, AllowNoLookup);
                    }
                }
            }
            throw new System.ApplicationException("GlobalIdentifierConverters not set up properly");
        }

        private int? ReadJson(JsonReader reader, bool allowNoLookup)
        {
            // Convert.ToString maps a null token value to an empty string, so JSON null and blank
            // strings such as "" or "  " all take the early null return below.
            var t = Convert.ToString(reader.Value);
            if (string.IsNullOrWhiteSpace(t))
                return null;
            var globalId = GlobalIdentifier.From(t);
            return globalId.ToId<T>(GlobalIDLookup, $"Json Deserialization, reader Path is {reader.Path}", allowNoLookup);
        }
    }
}
