/*
 * Handles collections of int ids the same way the single-value converter handles one id. Instances
 * from the public constructors hold no lookup and, at each call, defer to the first
 * GlobalIdentifierListConverter<T> in the serializer's Converters, which carries the lookup and a
 * Disabled switch. A disabled registered instance hands the whole value to the first registered
 * IntListConverter, so ids stay plain numbers. An enabled one writes and reads a JSON array of
 * global-identifier strings. A missing registration, or a call on the registered instance itself,
 * raises ApplicationException.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Identity
{
    public class GlobalIdentifierListConverter<T> : JsonConverter<IEnumerable<int>>
        where T : IGlobalIdentifiable<T, int>
    {
        private IGlobalIdentifierLookup GlobalIDLookup { get; }
        private bool Disabled { get; }
        private bool AllowNoLookup { get; }

        public GlobalIdentifierListConverter()
            : this(true)
        { }

        public GlobalIdentifierListConverter(bool allowNoLookup)
        {
            LookForExistingConverter = true;
            GlobalIDLookup = null;
            Disabled = false;
            AllowNoLookup = allowNoLookup;
        }

        internal GlobalIdentifierListConverter(IGlobalIdentifierLookup globalIdLookup, bool disabled)
        {
            LookForExistingConverter = false;
            GlobalIDLookup = globalIdLookup;
            Disabled = disabled;
            AllowNoLookup = false;
        }

        private bool LookForExistingConverter { get; }

        public override void WriteJson(JsonWriter writer, IEnumerable<int> value, JsonSerializer serializer)
        {
            if (LookForExistingConverter)
            {
                var existingConverter = serializer.Converters.OfType<GlobalIdentifierListConverter<T>>().FirstOrDefault();
                if (existingConverter != null)
                {
                    if (existingConverter.Disabled)
                    {
                        // An IntListConverter must be registered alongside this one, because
                        // FirstOrDefault yields null when none is.
                        serializer.Converters.OfType<IntListConverter>().FirstOrDefault().WriteJson(writer, value, serializer);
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

        private void WriteJson(JsonWriter writer, IEnumerable<int> value)
        {
            // Each id is mapped on its own, so the list [3, 7] becomes a two-element array holding
            // the global strings the lookup returns for 3 and 7.
            writer.WriteStartArray();
            foreach (var id in value)
            {
                writer.WriteValue(GlobalIDLookup.ToGlobalId<T>(id));
            }
            writer.WriteEndArray();
        }

        public override IEnumerable<int> ReadJson(JsonReader reader, Type objectType, IEnumerable<int> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (LookForExistingConverter)
            {
                var existingConverter = serializer.Converters.OfType<GlobalIdentifierListConverter<T>>().FirstOrDefault();
                if (existingConverter != null)
                {
                    if (existingConverter.Disabled)
                    {
                        return serializer.Converters.OfType<IntListConverter>().FirstOrDefault().ReadJson(reader, objectType, existingValue, hasExistingValue, serializer);
                    }
                    else
                    {
                        // Passes this forwarding instance's allowNoLookup, not the registered
                        // instance's, whose flag is always false.
                        return existingConverter.ReadJson(reader, AllowNoLookup);
                    }
                }
            }
            throw new System.ApplicationException("GlobalIdentifierConverters not set up properly");
        }

        private List<int> ReadJson(JsonReader reader, bool allowNoLookup)
        {
            // A JSON null gives a null list rather than an empty one; otherwise the reader is
            // expected to sit on StartArray.
            if (reader.TokenType == JsonToken.Null)
                return null;

            var items = new List<int>();
            // Each Read moves to the next element until EndArray, so [] yields an empty list and
            // the reader ends on the closing bracket.
            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
                var t = Convert.ToString(reader.Value);
                var globalId = GlobalIdentifier.From(t);
                // reader.Path here names the element, such as ids[1], so a failing conversion
                // points at the exact entry.
                items.Add(globalId.ToId<T>(GlobalIDLookup, $"Json Deserialization, reader Path is {reader.Path}", allowNoLookup));
            }
            return items;
        }
    }
}
